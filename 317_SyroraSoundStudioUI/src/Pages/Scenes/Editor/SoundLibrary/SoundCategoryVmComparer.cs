using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor.SoundLibrary
{
    /// <summary>
    /// Sorts categories by title, with the MySoundFiles category always placed before the others.
    /// </summary>
    public sealed class SoundCategoryVmComparer: Comparer<SoundCategoryVm>
    {
        private readonly StringComparer stringComparer;

        public SoundCategoryVmComparer(StringComparer stringComparer)
        {
            this.stringComparer = stringComparer;
        }

        /// <summary>
        /// Neither argument is checked for null; callers must pass non-null categories.
        /// </summary>
        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public override int Compare(SoundCategoryVm x, SoundCategoryVm y)
        {
            // If one of the categories is MySoundFiles, exclude it from normal sorting
            // and simply compare the other to it
            if (x.IsMySoundFilesCategory)
                return y.IsMySoundFilesCategory ? 0 : -1;
            // When both arguments are the MySoundFiles category the first check wins and 0 is
            // returned, as they are equal.
            if (y.IsMySoundFilesCategory)
                return 1;

            return stringComparer.Compare(x.Title.Value, y.Title.Value);
        }
    }
}
