// Our own Generic Service Communication Bus
using CrossPlatform.Services;

namespace QuizJeFit.Event
{
    public sealed class LocationExerciseTasksProgressEvent : ServiceEvent
    {
        // class level data and methods
        static public volatile int sID = 0;
        static public int ID
        {
            get
            {
                if (sID == 0)
                {
                    sID = ServicesBus.Instance.RegisterEvent();
                }
                return sID;
            }
        }

        override public int EventID
        {
            get { return ID; }
        }

        // instance level data and methods
        public int LocationID { get; set; }
        public int FinishedExerciseID { get; set; }
    }
}
