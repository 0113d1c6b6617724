/*
 * Queues commands and feeds them in order to a processor of type T created in the constructor.
 * Each ServiceUpdate drains the queue while execution is enabled, stopping as soon as a command
 * stays in progress; a later update resumes only once the processor reports it finished. The
 * constructor registers the service with ClearDataService, which empties the queue on a clear.
 */
using System.Collections.Generic;

namespace CoreFramework {
    public sealed class CommandProcessingService<T> : Service, IClearable where T : CommandProcessor, new() {
        CommandProcessor m_commandProcessor;

        Queue<Command> m_commands = new Queue<Command>();

        /// <summary>
        /// Starts false, so no commands run until SetEnabled(true).
        /// </summary>
        bool m_canExecuteCommands;

        public CommandProcessingService() {
            m_commandProcessor = new T();
            RegisterClearable();
        }

        public override void ServiceUpdate() {
            TriggerNextCommands();
        }

        public override void OnCompleteInitialisation() {
            base.OnCompleteInitialisation();

            m_commandProcessor.Initialise();
        }

        // IClearable implementation
        public void RegisterClearable() {
            // Needs the ClearDataService to exist already, as this runs from the constructor.
            GlobalDirector.Service<ClearDataService>().RegisterClearable(this);
        }

        // IClearable implementation
        public void ClearData() {
            m_commands.Clear();
        }

        public void TriggerNextCommands() {
            if (!m_canExecuteCommands) {
                return;
            }

            if (m_commandProcessor.m_isCommandExecuting) {
                return;
            }

            while (m_commands.Count > 0) {
                m_commandProcessor.ExecuteCommand(m_commands.Dequeue());

                if (m_commandProcessor.m_isCommandExecuting) {
                    break;
                }
            }
        }

        public void SetEnabled(bool enabled) {
            m_canExecuteCommands = enabled;
        }

        public void QueueCommands(IList<Command> commands) {
            foreach (Command command in commands) {
                QueueCommand(command);
            }
        }

        public void QueueCommand(Command command) {
            m_commands.Enqueue(command);
        }

        /// <summary>
        /// Counts only queued commands, so this is false while the last dequeued command is still
        /// executing.
        /// </summary>
        public bool IsCommandBeingProcessed() {
            return m_commands.Count > 0;
        }
    }
}
