using System.Reflection;

namespace TelneLor.Server.BusinessObjects.Observables
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading;
    using System.Threading.Tasks;
    using Csla;
    using TelneLor.Server.Common;
    using TelneLor.Server.Interfaces;

    /// <summary>
    /// Only the static members are used. The nested commands route each call through the CSLA data
    /// portal, and the task state lives in the static executionStack on the side where the tasks
    /// run.
    /// </summary>
    public class ObservationManager : BusinessBase<ObservationManager>
    {
        #region static members
        /// <summary>
        /// Checks status of requested observation:
        /// manager knows if request is finished and how many status requests are there
        /// caller gets immediate response with current status
        /// if observation is finished, request is cleared
        /// if observation is in progress, request is kept
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public static ObservationStatus Observe(Guid observationTicketID)
        {
            // The call goes through the data portal so the lookup happens where the task was
            // started. The status comes back as a serialized copy.
            return ObserveCommand.Observe(observationTicketID);
        }

        /// <summary>
        /// Starts server call (calling Execute method) as task. Call returns immediately with observation ticket
        /// which then can be used to retreive and observe state of server task.
        /// </summary>
        /// <param name="returnMethodExecutor">Expression of server method to be executed</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public static ObservationTicket<TResult> Invoke<TCommand, TResult>(Expression<Func<TResult>> returnMethodExecutor) where TCommand : SecuredCommandBase<TCommand>
        {
            log.Debug("ObservationManager Invoke method called.");
            // The body must be a direct method call, such as () => Service.Run(a, b). With any
            // other shape, methodCall is null and the loop below throws NullReferenceException.
            var methodCall = returnMethodExecutor.Body as MethodCallExpression;

            var parameters = new List<object>();
            foreach (var paramExpression in methodCall.Arguments)
            {
                // Each argument expression is compiled and evaluated here on the calling side.
                // Captured variables are read once, and only their values travel with the command,
                // so they must be serializable.
                var p = Expression.Lambda(paramExpression).Compile().DynamicInvoke();
                parameters.Add(p);
            }

            // Only the MethodInfo and the argument values are passed on. InvokeCommand invokes the
            // method with a null target, so it must be static.
            return InvokeCommand<TCommand, TResult>.Invoke(methodCall.Method, parameters.ToArray());
        }

        /// <summary>
        /// Starts server call (calling Execute method) as task. Call returns immediately with observation ticket
        /// which then can be used to retreive and observe state of server task.
        /// </summary>
        /// <param name="returnMethodExecutor">Expression of server method to be executed</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public static ObservationTicket<IEnumerable<TResult>> InvokeBulk<TResult>(Expression<Func<TResult>> returnMethodExecutor, object[][] parametersForCalls)
        {
            log.Debug("ObservationManager InvokeBulk method called.");
            var methodCall = returnMethodExecutor.Body as MethodCallExpression;

            // The command is closed over the declaring type of the called method in place of
            // TCommand, so that type's name appears as the command name in the logs. Reflection is
            // needed because the type is only known at runtime.
            var genericType = typeof(InvokeBulkCommand<,>).MakeGenericType(methodCall.Method.DeclaringType, typeof(TResult));
            var genericMethod = genericType.GetMethod("Invoke");
            // Only the method is taken from the lambda; its own arguments are never evaluated.
            // parametersForCalls holds one argument array per call of that method.
            return genericMethod.Invoke(null, new object[] {methodCall.Method, parametersForCalls}) as ObservationTicket<IEnumerable<TResult>>;
        }

        /// <summary>
        /// Request cancel of execution (cancelation token is passed to Execute server method).
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public static void Cancel(Guid observationTicketID)
        {
            CancelCommand.Cancel(observationTicketID);
        }

        public static Guid GetCurrentObservationTicketID()
        {
            // Slot data is per thread and is set only by the nested commands' Invoke methods on
            // the task thread. On any other thread GetData returns null, and unboxing it to Guid
            // throws NullReferenceException.
            var getData = Thread.GetData(slot);
            var id = (System.Guid)getData;
            return id;
        }

        /// <summary>
        /// Called by local user task
        /// </summary>
        public static void UpdateObservationStatus(Guid observationTicketID, ObservationStatus status)
        {
            log.DebugFormat("ObservationManager received observation status on execution ID: '{0}'", observationTicketID);
            TaskData taskData;
            if (!TryGetTaskData(out taskData, observationTicketID))
            {
                throw new Exception(String.Format("Cannot find executed task with ID: '{0}'", observationTicketID));
            }
            // The stored reference is replaced, not copied. Later changes the task makes to the
            // same object are visible to observers, and the Result set by OnTaskFinnished lands on
            // whichever object is stored last.
            taskData.Status = status;
        }
        /// <summary>
        /// Called by local user task as check whether operation should be cancelled
        /// </summary>
        public static bool IsCancelRequested(Guid observationTicketID)
        {
            log.DebugFormat("ObservationManager is asked for cancel information on execution ID: '{0}'", observationTicketID);
            TaskData taskData;
            if (!TryGetTaskData(out taskData, observationTicketID))
            {
                throw new Exception(String.Format("Cannot find executed task with ID: '{0}'", observationTicketID));
            }
            // Only Requested reports true. Once CancelSatisfied sets Satisfied, later checks
            // return false.
            return taskData.Cancel == TaskData.CancelState.Requested;
        }
        /// <summary>
        /// Called by local user task when cancel is completed
        /// </summary>
        public static void CancelSatisfied(Guid observationTicketID)
        {
            log.DebugFormat("ObservationManager received confirmation of cancel satisfaction on execution ID: '{0}'", observationTicketID);
            TaskData taskData;
            if (!TryGetTaskData(out taskData, observationTicketID))
            {
                throw new Exception(String.Format("Cannot find executed task with ID: '{0}'", observationTicketID));
            }
            // OnTaskFinnished reads Satisfied to mark the run Cancelled instead of Completed, so
            // the task must call this before it returns.
            taskData.Cancel = TaskData.CancelState.Satisfied;
        }

        /// <summary>
        /// Execute method is called on server as task which is tracked as soon as it is finnished and status is kept in the memory until observation
        /// is retreived by client
        /// </summary>
        /// <param name="invokeDelegate">Delegate to be called and tracked</param>
        /// <returns>Observation ticket which can be use to observe state of this execution</returns>
        private static ObservationTicket<TResult> ExecuteAsObservable<TCommand, TResult>(Func<object,Guid,TResult> invokeDelegate)
        {
            var commandName = typeof(TCommand).Name;
            log.InfoFormat("ExecuteAsObservable called on command '{0}'", commandName);
            // The ticket's new Guid is both the executionStack key and the slot value on the task
            // thread.
            var ticket = new ObservationTicket<TResult>();

            //Storing the identity from LocalContext to call variable.
            //Then using this stored identity to define identity for running thread.
            //This will allow us to pass context in the current thread.
            object identity = ApplicationContext.LocalContext["CslaIdentity"];

            // The task is created but not started, so the entry can be registered before any of
            // its code runs. LongRunning asks for a dedicated thread rather than a pool thread.
            var task = new System.Threading.Tasks.Task<TResult>(() =>
            {
                //Using the stored identity to define identity for running thread.
                //So now we have synchronized identity - thread and context.
                return invokeDelegate(identity, ticket.ID);
            }, TaskCreationOptions.LongRunning);

            // The continuation runs on both success and fault. It needs the entry to exist, or
            // OnTaskFinnished throws inside the continuation.
            task.ContinueWith(t =>
            {
                OnTaskFinnished<TResult>(ticket.ID, t);
            });

            lock (syncLock)
            {
                // Add throws ArgumentException on a duplicate key. A fresh Guid per ticket keeps
                // the keys distinct.
                executionStack.Add(ticket.ID, new TaskData(task));
            }
            // The task starts only after its entry is in the dictionary, because the task body and
            // the continuation both look it up by ticket ID.
            task.Start();

            log.InfoFormat("ExecuteAsObservable finnished on command '{0}'. ObservationTicket ID: '{1}'", commandName, ticket.ID);
            return ticket;
        }

        private static ObservationStatus ObserveState(Guid observationTicketID)
        {
            TaskData taskData;
            if (!TryGetTaskData(out taskData, observationTicketID))
            {
                throw new Exception(String.Format("Cannot find executed task with ID: '{0}'", observationTicketID));
            }
            // A finished entry is removed by the first observation that sees it. Observing the
            // same ticket again throws "Cannot find".
            if (taskData.Status.IsFinnished)
            {
                //finnished observations are removed from the stack
                TryRemoveTaskData(observationTicketID);
            }

            // This is the status object read before the removal, so the final state and result are
            // still delivered.
            return taskData.Status;
        }

        private static void OnTaskFinnished<TResult>(Guid observationTicketID, Task<TResult> task)
        {
            TaskData taskData;
            if (!TryGetTaskData(out taskData, observationTicketID))
            {
                throw new Exception(String.Format("Cannot find executed task with ID: '{0}'", observationTicketID));
            }
            // Reading Result on a faulted task would rethrow its AggregateException, so the result
            // is read only when the task is not faulted.
            if (!task.IsFaulted)
            {
                taskData.Status.Result = task.Result;
            }
            if (task.IsFaulted)
            {
                taskData.Status.State = ObservationStatus.ExecutionState.Faulted;
                log.Error(String.Format("Invoke execution with ID: '{0}' failed.", observationTicketID), task.Exception.Flatten());
            }
            else if (task.IsCompleted)
            {
                // Cancelling is cooperative and the task still completes normally. Only the
                // Satisfied flag, set by the task itself, produces Cancelled; a Requested flag
                // alone ends as Completed.
                if (taskData.Cancel == TaskData.CancelState.Satisfied)
                {
                    taskData.Status.State = ObservationStatus.ExecutionState.Cancelled;
                }
                else
                {
                    taskData.Status.State = ObservationStatus.ExecutionState.Completed;
                }
                log.DebugFormat("Invoke execution with ID: '{0}' completed.", observationTicketID);
            }
        }

        private static void RequestCancel(Guid observationTicketID)
        {
            TaskData taskData;
            if (!TryGetTaskData(out taskData, observationTicketID))
            {
                throw new Exception(String.Format("Cannot find executed task with ID: '{0}'", observationTicketID));
            }
            // This only sets a flag and nothing stops the task. The running method has to poll
            // IsCancelRequested.
            taskData.Cancel = TaskData.CancelState.Requested;
        }

        /// <summary>
        /// Helper method which checks whether requested ID exists in execution stack and if so returns task data
        /// </summary>
        private static bool TryGetTaskData(out TaskData taskData, Guid observationTicketID)
        {
            // Tasks, continuations and data portal calls reach the dictionary from different
            // threads, so every access takes syncLock. The returned TaskData is then used outside
            // the lock.
            lock (syncLock)
            {
                if (executionStack.ContainsKey(observationTicketID))
                {
                    taskData = executionStack[observationTicketID];
                    return true;
                }
                log.DebugFormat("ObservationManager is unable to find execution with ID: '{0}'", observationTicketID);

                taskData = null;
                return false;
            }
        }

        /// <summary>
        /// Helper method which checks whether requested ID exists in execution stack and if so removes it
        /// </summary>
        private static bool TryRemoveTaskData(Guid observationTicketID)
        {
            lock (syncLock)
            {
                if (executionStack.ContainsKey(observationTicketID))
                {
                    executionStack.Remove(observationTicketID);
                    return true;
                }
            }
            log.DebugFormat("ObservationManager is unable to find execution with ID: '{0}'", observationTicketID);
            return false;
        }
        #endregion

        [Serializable]
        private sealed class ObserveCommand : SecuredCommandBase<ObserveCommand>
        {
            private Guid observationTicketID;
            private ObservationStatus state;

            private ObserveCommand(Guid observationTicketID)
            {
                this.observationTicketID = observationTicketID;
            }

            public static ObservationStatus Observe(Guid observationTicketID)
            {
                // Execute returns the executed command, which can be a different instance than the
                // one passed in, so the state is read from the returned object.
                var command = DataPortal.Execute(new ObserveCommand(observationTicketID));
                return command.state;
            }

            protected override void DataPortal_Execute()
            {
                state = ObservationManager.ObserveState(observationTicketID);
            }
        }

        [Serializable]
        private sealed class InvokeCommand<TCommand, TResult> : SecuredCommandBase<InvokeCommand<TCommand,TResult>>
        {
            [NonSerialized]
            private static readonly string commandTypeName = typeof (TCommand).Name;
            /// <summary>
            /// The method and the argument values are serialized with the command.
            /// </summary>
            private MethodInfo method;
            private object[] parameters;
            private ObservationTicket<TResult> ticket;

            private InvokeCommand(MethodInfo method, params object[] parameters)
            {
                this.method = method;
                this.parameters = parameters;
            }

            public static ObservationTicket<TResult> Invoke(MethodInfo method, params object[] parameters)
            {
                var command = DataPortal.Execute(new InvokeCommand<TCommand,TResult>(method, parameters));
                return command.ticket;
            }

            protected override void DataPortal_Execute()
            {
                // The instance method is passed as the delegate, so the task keeps this command
                // copy, with its method and parameters, alive.
                ticket = ObservationManager.ExecuteAsObservable<TCommand,TResult>(Invoke);
            }


            private TResult Invoke(object identity, Guid executionID)
            {
                log.DebugFormat("ObservationManager is invoking called method: '{0}' with execution ID: '{1}'", method.Name, executionID);
                // This lets code called by the method reach its ticket ID through
                // GetCurrentObservationTicketID.
                Thread.SetData(slot, executionID);

                //Setting the identity on ApplicationContext.LocalContext to the identity stored on the ObservationTicket
                //This will allow us to use the right identity in the current context.
                ApplicationContext.LocalContext["CslaIdentity"] = identity;

                // The target is null, so only static methods work. An exception from the method
                // arrives wrapped in TargetInvocationException and faults the task.
                return (TResult) method.Invoke(null, parameters);
            }
        }
        [Serializable]
        private sealed class InvokeBulkCommand<TCommand, TResult> : SecuredCommandBase<InvokeBulkCommand<TCommand, TResult>>
        {
            [NonSerialized]
            private static readonly string commandTypeName = typeof (TCommand).Name;
            private MethodInfo method;
            private object[][] parametersForCalls;
            private ObservationTicket<IEnumerable<TResult>> ticket;

            private InvokeBulkCommand(MethodInfo method, object[][] parametersForCalls)
            {
                this.method = method;
                this.parametersForCalls = parametersForCalls;
            }

            public static ObservationTicket<IEnumerable<TResult>> Invoke(MethodInfo method, object[][] parameters)
            {
                var command = DataPortal.Execute(new InvokeBulkCommand<TCommand, TResult>(method, parameters));
                return command.ticket;
            }

            protected override void DataPortal_Execute()
            {
                ticket = ObservationManager.ExecuteAsObservable<TCommand, IEnumerable<TResult>>(Invoke);
            }


            private IEnumerable<TResult> Invoke(object identity, Guid executionID)
            {
                log.DebugFormat("ObservationManager is invoking called method: '{0}' with execution ID: '{1}'", method.Name, executionID);
                Thread.SetData(slot, executionID);

                //Setting the identity on ApplicationContext.LocalContext to the identity stored on the ObservationTicket
                //This will allow us to use the right identity in the current context.
                ApplicationContext.LocalContext["CslaIdentity"] = identity;

                var observationTicketID = ObservationManager.GetCurrentObservationTicketID();
                // TotalIterations is the number of calls. For example, 4 argument sets give 25%
                // per finished call.
                var status = new ObservationStatus(parametersForCalls.Length);
                var results = new List<TResult>();
                // One using scope spans every call in the loop.
                using (Database.UseSharedDBConnection)
                {
                    foreach (var parameters in parametersForCalls)
                    {
                        results.Add((TResult)method.Invoke(null, parameters));
                        status.CurrentIteration += 1;
                        // CurrentIteration counts finished calls. The same object is passed each
                        // time, so the stored reference stays the same.
                        ObservationManager.UpdateObservationStatus(observationTicketID, status);
                        // Cancelling is checked only between calls. A running call finishes first,
                        // and the results gathered so far are returned.
                        if (ObservationManager.IsCancelRequested(observationTicketID))
                        {
                            ObservationManager.CancelSatisfied(observationTicketID);
                            break;
                        }
                    }
                }
                // With an empty parametersForCalls the loop never runs and an empty list comes
                // back; Percentage stays 0 because TotalIterations is 0.
                return results;
            }
        }

        [Serializable]
        private sealed class CancelCommand : SecuredCommandBase<CancelCommand>
        {
            private Guid observationTicketID;

            private CancelCommand(Guid observationTicketID)
            {
                this.observationTicketID = observationTicketID;
            }

            public static void Cancel(Guid observationTicketID)
            {
                DataPortal.Execute(new CancelCommand(observationTicketID));
            }

            protected override void DataPortal_Execute()
            {
                ObservationManager.RequestCancel(observationTicketID);
            }
        }

        /// <summary>
        /// One entry per execution in executionStack. Status is the object handed back to
        /// observers, and Cancel is the handshake between cancel requests and the running method.
        /// </summary>
        private class TaskData
        {
            /// <summary>
            /// Running task associated with observation status
            /// </summary>
            public System.Threading.Tasks.Task Task { get; set; }

            /// <summary>
            /// Status of task execution
            /// </summary>
            public ObservationStatus Status { get; set; }

            /// <summary>
            /// Result of task execution when ready.
            /// </summary>
            public object Result { get; set; }
            public enum CancelState
            {
                None,           // Cancel wasn't requested
                Requested,      // Cancel is requested
                Satisfied       // We agreed to cancel the execution
            }
            public CancelState Cancel { get; set; }

            public TaskData(System.Threading.Tasks.Task task)
            {
                Task = task;
                Status = new ObservationStatus();
                Cancel = CancelState.None;
            }
        }
        /// <summary>
        /// Storage for task queue identified by unique ID (string passed in execute)
        /// </summary>
        private static Dictionary<Guid, TaskData> executionStack = new Dictionary<Guid, TaskData>();
        /// <summary>
        /// The slot is allocated once per AppDomain. AllocateNamedDataSlot throws ArgumentException
        /// if the name is already taken.
        /// </summary>
        private static readonly LocalDataStoreSlot slot = Thread.AllocateNamedDataSlot("observable.execution.id");

        private static object syncLock = new object();

        [NonSerialized]
        private static readonly ISWLogger log = new SWLogger();
    }
}
