using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;

namespace MelriLor.FenbeLio.Tasks
{
    /// <summary>
    /// A task against the platform made of steps that run one after the other, as a coroutine on the
    /// FenbeLioManager. The steps share the task's parameters; a step may end the task with Succeed or Fail,
    /// and a task whose steps all ran without failing succeeds. TaskResult stays Undetermined until then.
    /// </summary>
    public class ServerTaskMachine
    {
        public enum Result
        {
            Undetermined,
            Success,
            Failure
        }

        /// <summary>
        /// One step of a task.
        /// </summary>
        public delegate IEnumerator Step(ServerTaskMachine machine);

        private readonly List<Step> m_steps;
        private Action<ServerTaskMachine> m_onCompleted;

        public ServerTaskMachine(string name, params Step[] steps)
        {
            Name = name;
            m_steps = new List<Step>(steps ?? new Step[0]);
            TaskResult = Result.Undetermined;
            Parameters = new Dictionary<string, object>();
        }

        public string Name { get; private set; }

        public Result TaskResult { get; private set; }

        /// <summary>
        /// The values the steps share: the ones Begin was given, and the ones the steps add.
        /// </summary>
        public IDictionary<string, object> Parameters { get; private set; }

        /// <summary>
        /// Whether steps that could go further on their own (such as making a missing user) may do so.
        /// </summary>
        public bool AllowCreation { get; private set; }

        /// <summary>
        /// Starts the task.
        /// </summary>
        /// <param name="onCompleted">Called when the task has a result; may be null.</param>
        /// <param name="parameters">The values for the steps.</param>
        /// <param name="allowCreation">Whether steps may make what is missing.</param>
        public void Begin(Action<ServerTaskMachine> onCompleted, IDictionary<string, object> parameters, bool allowCreation)
        {
            m_onCompleted = onCompleted;
            AllowCreation = allowCreation;
            TaskResult = Result.Undetermined;
            Parameters = parameters != null ? new Dictionary<string, object>(parameters) : new Dictionary<string, object>();

            MonoBehaviour host = CoreObjectManager.ServiceManager as MonoBehaviour;
            if (host == null)
            {
                Log.Error("FENBELIO: task {0} cannot run before the platform is connected", Name);
                Fail();
                return;
            }

            host.StartCoroutine(Run());
        }

        public T GetParameter<T>(string key) where T : class
        {
            object value;
            return Parameters.TryGetValue(key, out value) ? value as T : null;
        }

        public void Succeed()
        {
            Finish(Result.Success);
        }

        public void Fail()
        {
            Finish(Result.Failure);
        }

        private IEnumerator Run()
        {
            for (int i = 0; i < m_steps.Count && TaskResult == Result.Undetermined; ++i)
            {
                yield return m_steps[i](this);
            }

            if (TaskResult == Result.Undetermined)
            {
                Succeed();
            }
        }

        private void Finish(Result result)
        {
            if (TaskResult != Result.Undetermined)
            {
                return;
            }

            TaskResult = result;
            Log.Debug("FENBELIO: task {0} ended: {1}", Name, result);
            if (m_onCompleted != null)
            {
                m_onCompleted(this);
            }
        }
    }
}
