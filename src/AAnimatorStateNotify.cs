using UnityEngine;

namespace  PELSALIA.AoK
{
  /// <summary>
  /// Abstract state machine behaviour to notify for a state change on the animator state machine workflow.
  /// </summary>
  /// <typeparam name="T">The layer type to notify</typeparam>
  public abstract class AAnimatorStateNotify<T> : StateMachineBehaviour
  {
    [SerializeField]
    protected T LayerState;

    /// <summary>
    /// Cached on the first state entry and reused afterwards.
    /// </summary>
    private IAnimatorStateNotifyable<T> notifyable;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      if (notifyable == null)
      {
        // Looked up on the animator's own GameObject. If it is not found, nothing is sent, and the
        // lookup is repeated on the next state entry.
        notifyable = animator.GetComponent<IAnimatorStateNotifyable<T>>();
        if (notifyable == null)
        {
          return;
        }
      }

      notifyable.StateChanged(layerIndex, LayerState);
    }
  }
}
