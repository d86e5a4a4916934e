// Working replacement for the InControl input library: how listening for a new binding behaves.
using System;

namespace InControl
{
    public class BindingListenOptions
    {
        /// <summary>Kept as set; there are no gamepads here to include.</summary>
        public bool IncludeUnknownControllers;

        /// <summary>Most bindings an action may have (0 = no limit); adding one more drops the action's first binding.</summary>
        public uint MaxAllowedBindings;

        /// <summary>A new binding is taken off every other action of the set.</summary>
        public bool UnsetDuplicateBindingsOnSet;

        /// <summary>Asked about each binding found while listening; false rejects it.</summary>
        public Func<PlayerAction, BindingSource, bool> OnBindingFound;

        public Action<PlayerAction, BindingSource> OnBindingAdded;

        public Action<PlayerAction, BindingSource, BindingSourceRejectionType> OnBindingRejected;
    }
}
