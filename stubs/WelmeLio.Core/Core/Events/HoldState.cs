// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.Events
{
    /// <summary>
    /// Holds back an event while a batch of changes is made: while held, EventTest refuses and remembers that the
    /// event was due; the last Release answers whether it was, so the caller raises it once.
    /// </summary>
    public class HoldState
    {
        private readonly object _lock = new object();
        private int _intHolds;
        private bool _bEventDue;

        public void Hold()
        {
            lock (_lock)
            {
                _intHolds++;
            }
        }

        /// <summary>True when the event may be raised now; false (and remembered) while held.</summary>
        public bool EventTest()
        {
            lock (_lock)
            {
                if (_intHolds > 0)
                {
                    _bEventDue = true;
                    return false;
                }

                return true;
            }
        }

        /// <summary>Ends one hold; true when the last hold ended and the event was refused meanwhile.</summary>
        public bool Release()
        {
            lock (_lock)
            {
                if (_intHolds > 0 && --_intHolds == 0 && _bEventDue)
                {
                    _bEventDue = false;
                    return true;
                }

                return false;
            }
        }
    }
}
