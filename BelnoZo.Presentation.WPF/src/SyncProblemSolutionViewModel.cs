using BelnoZo.Presentation.Interfaces;

using LocalizedStrings = BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// View Model for a single WPF representation of a GUISyncProblemSolution
    /// </summary>
    public class SyncProblemSolutionViewModel : ViewModel, ISyncProblemSolution
    {
        /// <summary>
        /// Wrapped solution; every member reads from it, so it must not be null.
        /// </summary>
        protected ISyncProblemSolution _objSolution;

        public SyncProblemSolutionViewModel(ISyncProblemSolution pSolution)
        {
            _objSolution = pSolution;
        }

        /// <summary>
        /// The type(GUISyncProblemSolutionType) as a real type
        /// </summary>
        public GUISyncProblemSolutionType Type
        {
            get
            {
                return _objSolution.Type;
            }
        }

        /// <summary>
        /// Returns a string representation of the GUISyncProblemSolutionType
        /// </summary>
        public string StringType
        {
            get
            {
                // The resource key is built from the enum name, for example
                // "GUISyncProblemSolutionType_" followed by the value; each enum value needs a
                // matching localized string.
                return LocalizedStrings.getString("GUISyncProblemSolutionType_" + _objSolution.Type.ToString());
            }
        }
    }
}
