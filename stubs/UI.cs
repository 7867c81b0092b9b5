// Stand-in for the Unity engine's UI, events and event system (UnityEngine.UI,
// UnityEngine.Events, UnityEngine.EventSystems): text, images, buttons and UnityEvent. Nothing is
// drawn; each keeps what the scripts set. Selecting a button reaches the components on it that
// implement ISelectHandler / IDeselectHandler, as Unity's event system does.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public interface ISelectHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler
    {
        void OnDeselect(BaseEventData eventData);
    }
}

namespace UnityEngine
{
    public class RectTransform : Component
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        public Rect rect { get { return new Rect { width = sizeDelta.x }; } }

        public Vector3 localPosition { get { return transform.localPosition; } set { transform.localPosition = value; } }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform
        {
            get { return GetComponent<RectTransform>() ?? gameObject.AddComponent<RectTransform>(); }
        }
    }

    public class Text : Graphic
    {
        public string text = "";

        /// <summary>Ten units a character.</summary>
        public float preferredWidth { get { return text.Length * 10; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : Behaviour
    {
        internal static Selectable current;

        /// <summary>Moves the selection here: the old one gets OnDeselect, this one OnSelect.</summary>
        public void Select()
        {
            if (current == this)
            {
                return;
            }
            if (current != null)
            {
                Execute<IDeselectHandler>(current, h => h.OnDeselect(new BaseEventData()));
            }
            current = this;
            Execute<ISelectHandler>(this, h => h.OnSelect(new BaseEventData()));
        }

        static void Execute<T>(Selectable target, System.Action<T> call)
        {
            foreach (Component c in target.gameObject.components.ToArray())
            {
                if (c is T handler && !c.destroyed)
                {
                    try
                    {
                        call(handler);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }

    public class Button : Selectable
    {
    }
}
