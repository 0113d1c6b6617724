namespace CoreFramework.Director {
    /// <summary>
    /// A director adds its services, then waits in AddServices until they are all ready.
    /// </summary>
    public sealed class DirectorFSM : FSMDescriptor {
        public enum Action {
            Ready
        }

        public enum State {
            AddServices,
            Initialised
        }

        public DirectorFSM() {
            AddTransitionInfo<Action, State>(Action.Ready, State.AddServices, State.Initialised);
        }
    }
}
