/*
 * Carries the result of one solved task for display: its time, points, optional solution text and
 * the log whose total they add to.
 */
using System;

using CrossPlatform.ComponentModel;

using QuizJeFit.Model;

namespace QuizJeFit.ViewModel
{
    public class SuccessViewModel : BindableBase
    {
        public int RequiredSeconds { get; set; }
        public int Points { get; set; }
        public string SolutionDescription { get; set; }
        public ActivityLog ActivityLog { get; set; }

        public bool HasSolutionDescription { get { return !String.IsNullOrEmpty(SolutionDescription); } }
        public int TotalScore { get { return ActivityLog.TotalScore + Points; } }
        /// <summary>
        /// hh shows only the hours part, so 3725 seconds gives 01:02:05 and whole days are dropped.
        /// </summary>
        public string RequiredTimeStr { get { return TimeSpan.FromSeconds(RequiredSeconds).ToString(@"hh\:mm\:ss"); } }
    }
}
