/*
 * Lazily creates one shared AppLog through double-checked locking and exposes the LogViewModel it
 * owns, so every caller of Instance gets the same log view model.
 */
using QuizJeFit.ViewModel;
using System;

namespace QuizJeFit.Service
{
    public class AppLog
    {
        private static volatile AppLog sInstance;
        private static object syncRoot = new Object();

        /// <summary>
        /// Built with its AppLog; because the constructor is public, an AppLog created directly
        /// gets its own separate view model.
        /// </summary>
        private LogViewModel _viewModel = new LogViewModel();
        public LogViewModel ViewModel
        {
            get { return _viewModel;  }
        }
        public static AppLog Instance
        {
            get
            {
                if (sInstance == null)
                {
                    lock (syncRoot)
                    {
                        if (sInstance == null)
                            sInstance = new AppLog();
                    }
                }

                return sInstance;
            }
        }

        public AppLog()
        {
        }

    }
}
