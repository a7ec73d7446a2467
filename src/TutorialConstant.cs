using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Hashes of the animator parameter names. Every controller must define parameters with exactly
    /// these names.
    /// </summary>
    public static class TutorialConstant
    {
        /// <summary>
        /// The next step in the tutorial
        /// </summary>
        public static readonly int Step = Animator.StringToHash("Step");
        /// <summary>
        /// No step just waiting until the Player performs an action
        /// </summary>
        public static readonly int None = Animator.StringToHash("None");
        /// <summary>
        /// Wait for the Panel
        /// </summary>
        public static readonly int Panel = Animator.StringToHash("Panel");
        /// <summary>
        /// Wait for the Dialog
        /// </summary>
        public static readonly int Dialog = Animator.StringToHash("Dialog");
        /// <summary>
        /// Wait for the Construction
        /// </summary>
        public static readonly int Construction = Animator.StringToHash("Construction");
        /// <summary>
        /// Wait for the Production
        /// </summary>
        public static readonly int Production = Animator.StringToHash("Producing");
        /// <summary>
        /// Wait for the Spotlight
        /// </summary>
        public static readonly int Spotlight = Animator.StringToHash("Spotlight");
        /// <summary>
        /// Wait for the scene
        /// </summary>
        public static readonly int Scene = Animator.StringToHash("Scene");
        /// <summary>
        /// Wait for the focus
        /// </summary>
        public static readonly int Focus = Animator.StringToHash("Focus");
        /// <summary>
        /// True if is a iPhoneX
        /// </summary>
        public static readonly int IPhoneXCheck = Animator.StringToHash("iPhoneXCheck");
        /// <summary>
        /// False
        /// </summary>
        public static readonly int False = Animator.StringToHash("False");
        /// <summary>
        /// True 
        /// </summary>
        public static readonly int True = Animator.StringToHash("True");
    }
}
