// Stands in for the player's hands on Unity's input devices: the host side of Input and of UI clicks.
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Host
    {
        internal static GameObject PointerTarget;

        public static void SetKey(KeyCode key, bool held)
        {
            if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2) Input.mouse[key - KeyCode.Mouse0] = held;
            else if (held) Input.keys.Add(key); else Input.keys.Remove(key);
        }
        public static Vector3 MousePosition
        {
            get => Input.mousePosition;
            set { if (value != Input.mousePosition) PointerTarget = null; Input.mousePosition = value; }
        }
        public static void SetAxis(string axis, float value) => Input.axes[axis] = Mathf.Clamp(value, -1, 1);
        internal static void ReleaseAll() { Input.Clear(); XInputDotNetPure.GamePad.ReleaseAll(); PointerTarget = null; Cursor.visible = true; }

        public static bool Click(string objectName)
        {
            var clickable = Objects.Where(o => o != null && o.activeInHierarchy && (o.GetComponent<Button>() != null || o.GetComponent<Toggle>() != null)).ToList();
            var s = clickable.LastOrDefault(o => o.name == objectName) ?? clickable.LastOrDefault(o => o.GetComponentInChildren<Text>()?.text == objectName);
            if (s == null) return false;
            PointerTarget = s;
            var sel = s.GetComponent<Selectable>();
            if (sel.interactable && sel.enabled) Call(sel.Press);
            return true;
        }
    }
}
