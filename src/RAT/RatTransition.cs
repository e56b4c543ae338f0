using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RAT
{
    #region RatTransition
    /// <summary>
    /// rat screen transition class.
    /// Covers the screen, calls back, and uncovers it when the callback says it is done.
    /// Keep its object active: the covering is drawn by the Image on it.
    /// A transition started while another one runs waits for it, then runs in turn.
    /// </summary>
    public class RatTransition : MonoBehaviour
    {
        #region fields

        /// <summary>seconds to cover (and to uncover) the screen</summary>
        [SerializeField]
        private float duration = 0.3f;

        /// <summary>true from the start of a transition until its last callback</summary>
        public bool isProcess { get { return current != null || waiting.Count > 0; } }

        /// <summary>step of the running transition</summary>
        private enum Step
        {
            Out,
            Covered,
            In
        }

        /// <summary>one requested transition</summary>
        private class Process
        {
            public Action<Action> onOutEnd;
            public Action onInEnd;
            public bool isComplete;
        }

        private Queue<Process> waiting = new Queue<Process>();
        private Process current = null;
        private Step step = Step.Out;
        private float elapsedTime = 0f;

        #endregion

        #region methods

        /// <summary>
        /// start a transition.
        /// </summary>
        /// <param name="_name">transition name ("Fade"; every transition fades)</param>
        /// <param name="_onOutEnd">called when the screen is covered; it calls its argument when the screen may be uncovered</param>
        /// <param name="_onInEnd">called when the screen is uncovered again</param>
        public void TransitionStart(string _name, Action<Action> _onOutEnd, Action _onInEnd)
        {
            waiting.Enqueue(new Process() { onOutEnd = _onOutEnd, onInEnd = _onInEnd });
        }

        void Awake()
        {
            SetCover(0f);
        }

        void Update()
        {
            if (current == null)
            {
                if (waiting.Count == 0)
                    return;

                current = waiting.Dequeue();
                step = Step.Out;
                elapsedTime = 0f;
            }

            switch (step)
            {
            case Step.Out:
                elapsedTime += Time.deltaTime;
                SetCover(GetRate());
                if (elapsedTime >= duration)
                {
                    step = Step.Covered;
                    Process process = current;
                    if (process.onOutEnd != null)
                        process.onOutEnd(() => { process.isComplete = true; });
                    else
                        process.isComplete = true;
                }
                break;

            case Step.Covered:
                if (current.isComplete)
                {
                    step = Step.In;
                    elapsedTime = 0f;
                }
                break;

            case Step.In:
                elapsedTime += Time.deltaTime;
                SetCover(1f - GetRate());
                if (elapsedTime >= duration)
                {
                    Process process = current;
                    current = null;
                    if (process.onInEnd != null)
                        process.onInEnd();
                }
                break;
            }
        }

        private float GetRate()
        {
            if (duration <= 0f)
                return 1f;

            return Mathf.Clamp01(elapsedTime / duration);
        }

        private void SetCover(float _alpha)
        {
            Image image = GetComponent<Image>();
            if (image != null)
            {
                Color color = image.color;
                color.a = _alpha;
                image.color = color;
                image.enabled = _alpha > 0f;
            }
        }

        #endregion
    }
    #endregion RatTransition
}
