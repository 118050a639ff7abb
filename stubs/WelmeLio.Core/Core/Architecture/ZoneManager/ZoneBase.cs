// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.Architecture.ZoneManager
{
    /// <summary>
    /// A zone of the application: its own mediator and registry, inside a parent zone. Messages bubbled from a zone go
    /// up through the parent zones; a registry lookup that finds nothing in the zone asks the parent's registry.
    /// </summary>
    public abstract class ZoneBase
    {
        protected ZoneBase(ZoneBase parent)
        {
            Parent = parent;
            Mediator = new Mediator();
            Registery = new Registery(parent?.Registery);
        }

        public ZoneBase Parent { get; }

        public Mediator Mediator { get; }

        public Registery Registery { get; }

        /// <summary>Offers the message to this zone's handlers, then to each parent zone's, until one takes it; true when one did.</summary>
        public bool SendOneBubble<TMsg>(object sender, TMsg message)
        {
            for (ZoneBase zone = this; zone != null; zone = zone.Parent)
            {
                if (zone.Mediator.SendOne(sender, message))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>Gives the message to every handler of this zone and of each parent zone.</summary>
        public void SendAllBubble<TMsg>(object sender, TMsg message)
        {
            for (ZoneBase zone = this; zone != null; zone = zone.Parent)
            {
                zone.Mediator.SendAll(sender, message);
            }
        }
    }

    /// <summary>The zone of one view area (a window and the components inside it), nested in its parent's zone.</summary>
    public class ZoneArea : ZoneBase
    {
        public ZoneArea(ZoneBase parent) : base(parent)
        {
        }
    }
}
