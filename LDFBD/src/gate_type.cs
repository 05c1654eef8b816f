namespace plcsim.LDFBD
{
    /// <summary>
    /// Represents a gate element (like OR or AND) in the LD/FBD editor
    /// </summary>
    public abstract class gate_type : PLCsimItem
    {
        private Main owner;
        /// <summary>
        /// Identifier for this gate kind.
        /// </summary>
        public abstract string TypeId { get; }

        /// <summary>
        /// Factory building a new gate of this kind on the given rung.
        /// </summary>
        public abstract gate create(rung Owner);

        public gate_type(Main Owner)
            : base(Owner.Sim)
        {
            owner = Owner;
        }

        public Main Owner
        {
            get { return owner; }
        }
    }
}
