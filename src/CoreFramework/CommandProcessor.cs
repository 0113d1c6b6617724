/*
 * Base for command handlers, tracking whether a command is still running. ExecuteCommandInternal
 * returns true when it finished at once; returning false leaves m_isCommandExecuting set until the
 * subclass calls OnCommandExecuted, which is what makes CommandProcessingService hold back further
 * commands.
 */
namespace CoreFramework {
    public abstract class CommandProcessor {
        public bool m_isCommandExecuting { get; private set; }

        protected CommandProcessor() { }

        public virtual void Initialise() {
            // Do nothing by default, can be overridden
        }

        public void ExecuteCommand(Command command) {
            m_isCommandExecuting = true;

            bool commandFinished = ExecuteCommandInternal(command);
            if (commandFinished) {
                m_isCommandExecuting = false;
            }
        }

        protected void OnCommandExecuted(Command command) {
            m_isCommandExecuting = false;
        }

        protected abstract bool ExecuteCommandInternal(Command command);
    }
}
