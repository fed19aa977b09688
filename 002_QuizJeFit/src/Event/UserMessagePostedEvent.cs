// Our own Generic Service Communication Bus
using CrossPlatform.Services;

namespace QuizJeFit.Event
{
    public sealed class UserMessagePostedEvent : ServiceEvent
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
    }
}
