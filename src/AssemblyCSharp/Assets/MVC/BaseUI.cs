/*
 * Base MonoBehaviour for a UI screen keyed by a screen-type enum; it walks a fixed lifecycle and
 * reports each step through stateChanged. Awake sets Initial and calls OnAwake, then
 * SetUIWhenOpening sets Loading and hands the open parameters to SetUI. Later, Start sets
 * LoadingData, runs OnLoadData and sets Ready. Release sets Closing, calls OnRelease and schedules
 * destruction, and OnDestroy then forwards to the Destroy hook.
 */
using UnityEngine;

namespace AssemblyCSharp.Assets.MVC
{
    /// <summary>
    /// 界面基类：BaseManager 实例化界面后调用 SetUIWhenOpening 传入打开参数，关闭时调用 Release
    /// </summary>
    /// <typeparam name="T">界面类型枚举</typeparam>
    public abstract class BaseUI<T> : MonoBehaviour
    {
        private UIState state = UIState.None;

        /// <summary>
        /// 界面状态改变事件（BaseManager 监听 Closing 以移除界面）
        /// </summary>
        public event StateChangedEvent stateChanged;

        protected UIState State
        {
            get { return state; }
            set
            {
                // Assigning the current state again does nothing, so listeners see each change
                // once, with the new state passed before the old.
                if (state == value)
                    return;
                UIState oldState = state;
                state = value;
                if (stateChanged != null)
                    stateChanged(this, state, oldState);
            }
        }

        public abstract T GetUIType();

        /// <summary>
        /// 接收 BaseEvent 分发的消息
        /// </summary>
        public virtual void Receipt(string eventName, params object[] data)
        {
        }

        private void Awake()
        {
            State = UIState.Initial;
            OnAwake();
        }

        private void Start()
        {
            State = UIState.LoadingData;
            OnLoadData();
            State = UIState.Ready;
        }

        protected virtual void OnAwake()
        {
        }

        /// <summary>
        /// 打开时设置界面（BaseManager 在实例化后立即调用）
        /// </summary>
        public void SetUIWhenOpening(params object[] _uiParams)
        {
            State = UIState.Loading;
            SetUI(_uiParams);
        }

        protected virtual void SetUI(params object[] _uiParams)
        {
        }

        protected virtual void OnLoadData()
        {
        }

        /// <summary>
        /// 按钮点击（预制体中按钮的 onClick 传入按钮自身）
        /// </summary>
        public virtual void OnClick(GameObject _btn)
        {
        }

        /// <summary>
        /// 播放按钮音效
        /// </summary>
        protected void OnClick(Music _music)
        {
            // Passing Music.none plays no sound.
            if (_music != Music.none)
                Singleton<BaseMusic>.Instance.Open(MuseType.Effect, _music);
        }

        /// <summary>
        /// 向指定类型的界面发送消息
        /// </summary>
        protected void Send(T type, string eventName, params object[] data)
        {
            Singleton<BaseEvent<T>>.Instance.SendEvent(type, eventName, data);
        }

        /// <summary>
        /// 关闭界面：进入 Closing 状态，time 秒后销毁
        /// </summary>
        public void Release(float time = 0)
        {
            // Closing is raised before OnRelease and the timed Destroy, so a listener can drop the
            // screen at once. A time of 0 still keeps the object alive until the current frame's
            // update ends.
            State = UIState.Closing;
            OnRelease(time);
            Destroy(gameObject, time);
        }

        protected virtual void OnRelease(float time = 0)
        {
        }

        /// <summary>
        /// 界面销毁时调用
        /// </summary>
        protected virtual void Destroy()
        {
        }

        private void OnDestroy()
        {
            // This calls the parameterless virtual hook, not Object.Destroy; subclasses override
            // that hook for cleanup.
            Destroy();
        }
    }
}
