/*
 * Gathers, for one session, the main action on each side together with every action it references
 * directly or through other actions, skipping hidden ones. The constructor does all the work. It
 * takes the session date and action group from the first side present, builds each side's
 * reference list from the shared action lookup, and copies out an audiogram action. The lookup
 * must be assigned before the lists are built, because the traversal resolves every id through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Office.DataProvider;
using Galmeria.Phoenix.ModuleApi;

namespace Galmeria.Office.Noah4
{
    public class SessionMapper
    {
        private readonly Dictionary<int, IAction> AllActions;

        public SessionMapper(SessionId sessionId, ISideable<IAction> action, ISession noahSession, 
            Dictionary<int, IAction> allActions)
        {
            SessionId = sessionId;
            MainAction = action;
            NoahSession = noahSession;
            ReferencedActions = new Sideable<List<IAction>>();
            foreach (var side in StrictSide.Sides.Where(side => MainAction.HasSide(side)))
            {
                // Only the first side found in StrictSide.Sides order supplies these values; with
                // no side present they keep their defaults.
                SessionDate = MainAction[side].CreateDate;
                ActionGroup = MainAction[side].ActionGroup;
                break;
            }

            this.AllActions = allActions;

            foreach (var side in StrictSide.Sides.Where(side => MainAction.HasSide(side)))
            {
                BuildReferencedActionsList(side);
            }

            // The break ends only the inner loop. When both sides reference an audiogram, the copy
            // kept is the one from the side that comes later in StrictSide.Sides.
            foreach (var side in StrictSide.Sides.Where(side => MainAction.HasSide(side)))
            {
                foreach (var action1 in ReferencedActions[side])
                {
                    if (action1.DataType.Code == Noah4DAOHelper.AudiogramActionType())
                    {
                        AudiogramAction = action1.Copy();
                        break;
                    }
                }
            }
        }
        public SessionId SessionId { get; private set; }
        public ISideable<IAction> MainAction { get; private set; }

        public ISideable<List<IAction>> ReferencedActions { get; private set; }
        
        public ISession NoahSession { get; private set; }
        public DateTime SessionDate { get; private set; }
        public DateTime ActionGroup { get; private set; }

        public IAction AudiogramAction { get; set; }

        private void BuildReferencedActionsList(StrictSide side)
        {
            ReferencedActions[side] = new List<IAction>();
            // The visited list is kept per side, so an action reachable from both sides appears in
            // both lists.
            var checkedActions = new List<IAction>();
            GetAllReferenceActions(MainAction[side].ReferencedActions, side, checkedActions);
        }

        private void GetAllReferenceActions(int[] actionIds, StrictSide side, List<IAction> checkedActions)
        {
            if (actionIds == null)
            {
                return;
            }
            
            foreach (var actionId in actionIds)
            {
                IAction action;
                // Ids missing from the lookup are skipped silently.
                if (!AllActions.TryGetValue(actionId, out action))
                {
                    continue;
                }
                
                // Marking an action as visited before recursing stops reference cycles, such as
                // two actions pointing at each other, from looping forever.
                if (checkedActions.Contains(action))
                {
                    continue;
                }
                checkedActions.Add(action);
                // A hidden action is neither listed nor followed, so actions reachable only
                // through it are left out.
                if (action.Hidden)
                {
                    continue;
                }

                if (!ReferencedActions[side].Contains(action) && !action.Hidden)
                {
                    ReferencedActions[side].Add(action);
                }

                if (action.ReferencedActions != null)
                {
                    GetAllReferenceActions(action.ReferencedActions, side, checkedActions);
                }                
            }
        }
    }
}
