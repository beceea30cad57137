// Stand-in for the Behavior Designer package: a behaviour tree that runs one task, without the
// package's editor, graph or task library.
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }

    public abstract class Task
    {
        public GameObject gameObject;

        public virtual void OnAwake() { }
        public virtual void OnFixedUpdate() { }
        public virtual TaskStatus OnUpdate() => TaskStatus.Success;
    }

    public abstract class Conditional : Task
    {
    }
}

namespace BehaviorDesigner.Runtime
{
    /// <summary>Runs its task: OnAwake at Start, OnFixedUpdate each fixed step, OnUpdate each frame.</summary>
    public class BehaviorTree : MonoBehaviour
    {
        public Task task;

        private void Start()
        {
            task.gameObject = gameObject;
            task.OnAwake();
        }

        private void FixedUpdate() => task.OnFixedUpdate();

        private void Update() => task.OnUpdate();
    }
}
