/*
 * A Behavior Designer conditional that never finishes, returning Running on every update, and
 * turns the agent's sprite to face its Rigidbody's horizontal velocity.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class Test : BehaviorDesigner.Runtime.Tasks.Conditional
{
    private Rigidbody _aiRigidbody;
    private SpriteRenderer _aiRenderer;

    public override void OnAwake()
    {
        _aiRigidbody = gameObject.GetComponent<Rigidbody>();

        _aiRenderer = gameObject.GetComponent<SpriteRenderer>();
    }

    public override void OnFixedUpdate()
    {
        // Zero horizontal velocity keeps the last facing; moving left flips the sprite.
        if (_aiRigidbody.velocity.x != 0)
        {
            _aiRenderer.flipX = _aiRigidbody.velocity.x < 0;
        }
    }

    public override TaskStatus OnUpdate()
    {
        return TaskStatus.Running;
    }
}
