/*
 * Wraps one activity group with a selection flag that raises change notification when toggled, so
 * a bound list can show which groups are chosen.
 */
using CrossPlatform.ComponentModel;
using quizjefit.braromex.Models.Api;

namespace QuizJeFit.ViewModel
{
    public class ActivityGroupViewModel : BindableBase
    {
        #region Fields
        private bool _isSelected;
        #endregion

        #region Constructor
        public ActivityGroupViewModel(ApiActivityGroup activityGroup, bool isSelected)
        {
            ActivityGroup = activityGroup;
            IsSelected = isSelected;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set only by the constructor, so the group reference never changes afterwards; only
        /// IsSelected is meant to change.
        /// </summary>
        public ApiActivityGroup ActivityGroup { get; private set; }
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
        #endregion
    }
}
