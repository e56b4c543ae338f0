/*
 * Shows a message box with either one OK button or Yes and No buttons, plays its open and close
 * animations, and reports the choice through a callback. The open methods store the callback, set
 * the text, pick the buttons and cache the Animator. Each click handler ignores input until the
 * current animation has played through; then a coroutine plays the close animation, hides the
 * object, and passes true for OK or Yes and false for No.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// rat
/// </summary>
namespace RAT
{
	/// <summary>
	/// rat confirm dialog class.
	/// </summary>
	public class RatConfirmDialog : MonoBehaviour
	{
		[SerializeField] private Button okButton;
		[SerializeField] private Button yesButton;
		[SerializeField] private Button noButton;
		[SerializeField] private Text text;

		private Animator animator;
		private System.Action<bool> onComplete;

		/// <summary>
		/// A normalizedTime below 1 on layer 0 means the current state has not yet played through
		/// once; animator is assigned only by the open methods, so one must be called first.
		/// </summary>
		bool isAnimation { get { 
			AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
			return stateInfo.normalizedTime < 1.0f;
		} }

		/// <summary>
		/// open ok dialog.
		/// </summary>
		public void OpenOkDialog(string _text, System.Action<bool> _onComplete)
		{
			animator = GetComponent<Animator>();
			onComplete = _onComplete;
			text.text = _text;

			okButton.gameObject.SetActive(true);
			yesButton.gameObject.SetActive(false);
			noButton.gameObject.SetActive(false);

			gameObject.SetActive(true);
			animator.Play("DialogOpen");
		}

		/// <summary>
		/// open yes no dialog.
		/// </summary>
		public void OpenYesNoDialog(string _text, System.Action<bool> _onComplete)
		{
			animator = GetComponent<Animator>();
			onComplete = _onComplete;
			text.text = _text;

			okButton.gameObject.SetActive(false);
			yesButton.gameObject.SetActive(true);
			noButton.gameObject.SetActive(true);

			gameObject.SetActive(true);
			animator.Play("DialogOpen");
		}

		/// <summary>
		/// on click ok button.
		/// </summary>
		public void OnOkButtonClick()
		{
			if (isAnimation)
				return;

			StartCoroutine(CloseDialogAnimation(true));
		}

		/// <summary>
		/// on click yes button.
		/// </summary>
		public void OnYesButtonClick()
		{
			if (isAnimation)
				return;

			StartCoroutine(CloseDialogAnimation(true));
		}

		/// <summary>
		/// on click no button.
		/// </summary>
		public void OnNoButtonClick()
		{
			if (isAnimation)
				return;

			StartCoroutine(CloseDialogAnimation(false));
		}

		/// <summary>
		/// The do-while waits at least one frame before checking, so the check sees the close state
		/// rather than the finished open state; onComplete runs after the object is hidden.
		/// </summary>
		IEnumerator CloseDialogAnimation(bool _result)
		{
			animator.Play("DialogClose");
			do
			{
				yield return null;
			} while (isAnimation);
			gameObject.SetActive(false);
			if (onComplete != null) onComplete(_result);
		}
	}
}
