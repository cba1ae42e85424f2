// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements), which can't be had here: the elements, events and
// UXML views that this project's scripts use, and a click as a player's pointer sends it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    public class Style
    {
        public Color backgroundColor;
    }

    public class ClickEvent { }

    public class ChangeEvent<T>
    {
        public T previousValue, newValue;
    }

    public class VisualElement
    {
        readonly List<VisualElement> children = new();
        readonly List<(Delegate key, Type type, Action<object> call)> callbacks = new();

        public string name { get; set; }
        public VisualElement parent { get; private set; }
        public bool enabledSelf { get; private set; } = true;
        public bool visible { get; set; } = true;
        public Style style { get; } = new();
        public VisualElement contentContainer => this;

        public IEnumerable<VisualElement> Children() => children;

        /// <summary>
        /// Unlike Unity, which first removes a child from its old parent, this leaves a re-added
        /// element listed under its old parent as well.
        /// </summary>
        public void Add(VisualElement child)
        {
            child.parent = this;
            children.Add(child);
        }

        /// <summary>
        /// Unlike Unity, the removed child keeps its parent, and removing an element that is not a
        /// child does nothing where Unity throws.
        /// </summary>
        public void Remove(VisualElement child) => children.Remove(child);
        /// <summary>
        /// Cleared children keep their parent here, whereas Unity sets it to null.
        /// </summary>
        public void Clear() => children.Clear();
        public void SetEnabled(bool value) => enabledSelf = value;

        IEnumerable<VisualElement> SelfAndDescendants() => children.SelectMany(c => c.SelfAndDescendants()).Prepend(this);

        public UQueryBuilder<T> Query<T>(string name = null) where T : VisualElement =>
            new(SelfAndDescendants().OfType<T>().Where(e => name == null || e.name == name));

        public T Q<T>(string name = null) where T : VisualElement => Query<T>(name).First();
        public VisualElement Q(string name) => Q<VisualElement>(name);

        // Registering the same callback again keeps one, as the engine does.
        public void RegisterCallback<TEvent>(Action<TEvent> callback) => Register(callback, typeof(TEvent), e => callback((TEvent)e));
        public void RegisterCallback<TEvent, TArgs>(Action<TEvent, TArgs> callback, TArgs args) => Register(callback, typeof(TEvent), e => callback((TEvent)e, args));
        /// <summary>
        /// Unlike Unity, which also matches the event type, this drops the callback whatever event
        /// type it was registered for.
        /// </summary>
        public void UnregisterCallback<TEvent>(Action<TEvent> callback) => callbacks.RemoveAll(c => c.key.Equals(callback));
        public void UnregisterCallback<TEvent, TArgs>(Action<TEvent, TArgs> callback) => callbacks.RemoveAll(c => c.key.Equals(callback));

        void Register(Delegate key, Type type, Action<object> call)
        {
            if (!callbacks.Any(c => c.key.Equals(key))) callbacks.Add((key, type, call));
        }

        // The event goes to this element, then bubbles up to its ancestors; a callback's exception is logged.
        protected void SendEvent(object evt)
        {
            for (VisualElement element = this; element != null; element = element.parent)
                foreach (var callback in element.callbacks.Where(c => c.type == evt.GetType()).ToList())
                {
                    try { callback.call(evt); }
                    catch (Exception e) { Debug.LogError(e); }
                }
        }

        // A player's click; a disabled or hidden element, or one inside such, takes none.
        public bool Click()
        {
            for (VisualElement element = this; element != null; element = element.parent)
                if (!element.enabledSelf || !element.visible) return false;
            SendEvent(new ClickEvent());
            return true;
        }
    }

    public struct UQueryBuilder<T>(IEnumerable<T> elements) where T : VisualElement
    {
        public T First() => elements.FirstOrDefault();
    }

    public class TextElement : VisualElement
    {
        public string text { get; set; }
    }

    public class Label : TextElement { }
    public class Button : TextElement { }
    public class ScrollView : VisualElement { }

    public class BaseField<T> : VisualElement
    {
        T current;

        public T value
        {
            get => current;
            set
            {
                if (EqualityComparer<T>.Default.Equals(current, value)) return;
                var change = new ChangeEvent<T> { previousValue = current, newValue = value };
                current = value;
                SendEvent(change);
            }
        }

        public void RegisterValueChangedCallback(Action<ChangeEvent<T>> callback) => RegisterCallback(callback);
    }

    public class TextField : BaseField<string>
    {
        public TextField() => value = "";
        public string text { get => value; set => this.value = value; }
    }

    public class Toggle : BaseField<bool> { }

    public class DropdownField : BaseField<string>
    {
        public List<string> choices { get; set; } = new();
    }

    // A UXML view: element types, name, text, and a dropdown's choices and chosen index.
    public class VisualTreeAsset(string path)
    {
        readonly XElement uxml = XElement.Load(path);

        /// <summary>
        /// Unity returns a TemplateContainer here, but this stub gives a plain VisualElement.
        /// </summary>
        public VisualElement Instantiate() => Build(uxml, new VisualElement());

        static VisualElement Build(XElement node, VisualElement element)
        {
            element.name = (string)node.Attribute("name");
            if (element is TextElement textElement) textElement.text = (string)node.Attribute("text");
            if (element is DropdownField dropdown && node.Attribute("choices") != null)
            {
                dropdown.choices = ((string)node.Attribute("choices")).Split(',').ToList();
                dropdown.value = dropdown.choices[(int?)node.Attribute("index") ?? 0];
            }
            foreach (XElement child in node.Elements())
                element.Add(Build(child, (VisualElement)Activator.CreateInstance(typeof(VisualElement).Assembly.GetType("UnityEngine.UIElements." + child.Name.LocalName))));
            return element;
        }
    }

    public class UIDocument : MonoBehaviour
    {
        public static readonly List<UIDocument> shown = new();
        public VisualTreeAsset visualTreeAsset;
        public VisualElement rootVisualElement { get; private set; }

        // Built anew from the view each time the object is enabled.
        private void OnEnable()
        {
            rootVisualElement = visualTreeAsset.Instantiate();
            shown.Add(this);
        }

        private void OnDisable() => shown.Remove(this);
    }
}
