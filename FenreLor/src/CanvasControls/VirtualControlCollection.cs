using System.Collections;
using System.Collections.Generic;

namespace FenreLor.CanvasControls
{
    /// <summary>
    /// Child virtual controls of a container or of a virtual control. Items get the container that
    /// paints and hit-tests them, and the virtual control they sit in as their Parent.
    /// </summary>
    public class VirtualControlCollection : IEnumerable<VirtualControl>
    {
        private readonly List<VirtualControl> items = new List<VirtualControl>();
        private VirtualControlContainer owner;

        public VirtualControlCollection(VirtualControlContainer owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Container of the items; setting it hands it on to the items already in.
        /// </summary>
        public VirtualControlContainer Owner
        {
            get { return owner; }
            set
            {
                owner = value;
                foreach (var item in items)
                    item.Container = value;
            }
        }

        /// <summary>
        /// Virtual control that holds this collection; null for the container's own list.
        /// </summary>
        public VirtualControl Parent { get; set; }

        /// <summary>
        /// Adds the item, hands it the container and the parent, then lays out and repaints the
        /// container.
        /// </summary>
        public void Add(VirtualControl item)
        {
            items.Add(item);
            item.Parent = Parent;
            item.Container = owner;
            if (owner != null)
            {
                owner.PerformLayout();
                owner.Invalidate();
            }
        }

        public IEnumerator<VirtualControl> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
