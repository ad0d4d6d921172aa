/*
 * Represents one saved session as a leaf row under a client in the client list. It wraps a
 * validated office session summary and derives legacy and validation flags by comparing the
 * session's stored module id with the current module's. On first access it builds a SessionSummary
 * of id, date and instruments, which then drives equality and hashing. Filtering is answered by
 * the parent client.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.ClientList
{
    public class SessionData : HierarchicalItem, ISessionData
    {
        private SessionSummary summary;

        /// <summary>
        /// Just to identify the different Phoenix Modules
        /// </summary>
        private readonly int moduleId;

        /// <summary>
        /// New sessions have their module id with them, while old sessions don't,
        /// so this will tell us which module this session should be loaded with.
        /// </summary>
        private readonly ValidatedOfficeSessionSummary officeSummary;

        /// <summary>
        /// This is the ModuleId read from the office session summary.
        /// </summary>
        private readonly int officeModuleId;

        /// <summary>
        /// Built on first read and cached afterwards; the constructor leaves it null.
        /// </summary>
        public SessionSummary Summary
        {
            get
            {
                if (summary == null)
                {
                    CreateSummary();
                }

                return summary;
            }
        }

        /// <summary>
        /// The office session id is parsed once here and stored, and the summary's module id is
        /// copied for the legacy check.
        /// </summary>
        public SessionData(IClientData parent, ValidatedOfficeSessionSummary officeSummary, int moduleId)
        {
            Parent = parent;

            this.officeSummary = officeSummary;
            OfficeSessionId = OfficeSessionId.Parse(this.officeSummary.SessionId);
            this.moduleId = moduleId;
            officeModuleId = this.officeSummary.ModuleId;
        }

        public override IEnumerable<IHierarchicalItem> Children => null;

        public override bool HasChildren => false;
        public override bool HasParent => true;

        public DateTime CreationDate => Summary.CreationDate;
        public string LeftInstrument => Summary.SelectedInstruments.Left;
        public string RightInstrument => Summary.SelectedInstruments.Right;

        public OfficeSessionId OfficeSessionId { get; }

        /// <summary>
        /// Two sessions are equal only when both are SessionData with equal summaries, the same
        /// IsDefault flag and parents that EqualityHelper reports as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var item = obj as SessionData;
            if (item == null)
            {
                return false;
            }

            if (!Summary.Equals(item.Summary))
            {
                return false;
            }

            if (item.IsDefault != IsDefault)
            {
                return false;
            }

            if (!EqualityHelper.AreEqual(Parent, item.Parent))
            {
                return false;
            }

            if (!EqualityHelper.AreEqual(Summary, item.Summary))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only the summary feeds the hash; because Equals requires equal summaries, the other
        /// compared fields can be left out.
        /// </summary>
        public override int GetHashCode()
        {
            return Summary.GetHashCode();
        }

        /// <summary>
        /// A session is legacy when the module id stored with it differs from this module's; e.g.
        /// stored 3 and current 5 makes it legacy, and then IsValid, IsUnknownVersion and
        /// IsIncompatibleDevelopmentModel are all false.
        /// </summary>
        public bool IsLegacy => !(officeModuleId == moduleId);
        public bool IsValid => !IsLegacy && officeSummary.ValidationResult.Result == ValidationResult.Ok;

        public bool IsUnknownVersion => !IsLegacy && officeSummary.ValidationResult.Result == ValidationResult.UnknownVersion;

        public bool IsIncompatibleDevelopmentModel => !IsLegacy && officeSummary.ValidationResult.Result == ValidationResult.IncompatibleDevelopmentModel;

        /// <summary>
        /// A session matches a search whenever its client does, so its row survives filtering
        /// alongside the client.
        /// </summary>
        public override bool Contains(string[] predicate)
        {
            return Parent.Contains(predicate);
        }

        /// <summary>
        /// Checks run in order: legacy, unknown version, incompatible development model with the
        /// validation info appended, and any other invalid result as a load error, while a valid
        /// session gets no tooltip. Unknown version is tested before the invalid branch because it
        /// also counts as invalid.
        /// </summary>
        public override string Description
        {
            get
            {
                if (IsLegacy)
                {
                    return "String.ClientList.ClientList.Session.Legacy.ToolTip".GetString();
                }

                if (IsUnknownVersion)
                {
                    return "String.ClientList.ClientList.Session.UnknownVersion.ToolTip".GetString();
                }

                if (!IsValid)
                {
                    if (IsIncompatibleDevelopmentModel)
                    {
                        return "[b]This session cannot be opened.[/b][br/][br/]" + officeSummary.ValidationResult.Info;
                    }

                    return "String.SessionDataLoadError.Warning.Title".GetString();
                }

                return null;
            }
        }

        protected override void SetIsParentSelectedForLoadedChildren(bool isSelected)
        {
        }

        /// <summary>
        /// Instrument sides that are null are skipped, so the new summary keeps its own initial
        /// value for them.
        /// </summary>
        private void CreateSummary()
        {
            summary = new SessionSummary
            {
                SessionId = OfficeSessionId.Id,
                CreationDate = officeSummary.CreationDate
            };
            var selectedInstruments = officeSummary.SelectedInstruments;
            if (selectedInstruments != null)
            {
                var leftInstrument = selectedInstruments.Left;
                if (leftInstrument != null)
                {
                    summary.SelectedInstruments.Left = leftInstrument;
                }

                var rightInstrument = selectedInstruments.Right;
                if (rightInstrument != null)
                {
                    summary.SelectedInstruments.Right = rightInstrument;
                }
            }
        }
    }
}
