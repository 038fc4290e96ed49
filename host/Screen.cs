using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    // What the player sees: each active canvas with what is visible on it, one line per panel:
    //   == Canvas ==
    //     Panel: name "text" | [Button "its label"] | [x] Toggle "its label" | <Switch: on> | Slider 0.4/1 | Bar 75% | Field <"text">
    // Texts are named after the object holding them (mostly the field the game writes them through); only
    // buttons, toggles, switches and fields a player can use now are listed.
    static class Screen
    {
        // Images whose fill is a bar the player reads.
        public static readonly HashSet<Image> Bars = new HashSet<Image>();

        // Parts the scene's art (an animation, a slide) shows only at times: a rule says when.
        static readonly Dictionary<GameObject, Func<bool>> shownWhen = new Dictionary<GameObject, Func<bool>>();

        public static void ShowIf(GameObject go, Func<bool> shown) { shownWhen[go] = shown; }

        // Active, on screen (by its rule), and not a CanvasGroup faded out.
        static bool Shown(GameObject go)
        {
            Func<bool> rule;
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            return go.activeSelf && (group == null || group.alpha > 0f) && (!shownWhen.TryGetValue(go, out rule) || rule());
        }

        // Every visible object of the loaded scenes, parents first.
        public static IEnumerable<GameObject> VisibleObjects()
        {
            foreach (Scene scene in Engine.LoadedScenes())
                foreach (GameObject root in scene.GetRootGameObjects())
                    foreach (GameObject go in Walk(root.transform))
                        yield return go;
        }

        static IEnumerable<GameObject> Walk(Transform t)
        {
            if (!Shown(t.gameObject)) yield break;
            yield return t.gameObject;
            foreach (Transform child in t)
                foreach (GameObject go in Walk(child))
                    yield return go;
        }

        public static string Print()
        {
            // A video ad covers the whole screen while it plays.
            if (GoogleMobileAds.Api.RewardBasedVideoAd.Instance.IsShowing) return "== Ad ==\n  a rewarded video is playing\n";
            var sb = new StringBuilder();
            foreach (GameObject go in VisibleObjects())
            {
                if (go.GetComponent<Canvas>() == null || go.transform.parent != null && go.transform.parent.GetComponentInParent<Canvas>() != null)
                    continue;
                // One line per panel, in the order the panels first show something.
                var panels = new List<GameObject>();
                var items = new Dictionary<GameObject, List<string>>();
                Collect(go.transform, panels, items);
                if (panels.Count == 0) continue;
                sb.Append("== ").Append(go.name).AppendLine(" ==");
                foreach (GameObject panel in panels)
                    sb.Append("  ").Append(panel == go ? "" : panel.name + ": ").AppendLine(string.Join(" | ", items[panel]));
            }
            return sb.Length > 0 ? sb.ToString() : "(no canvas shown)\n";
        }

        static void Collect(Transform t, List<GameObject> panels, Dictionary<GameObject, List<string>> items)
        {
            if (!Shown(t.gameObject)) return;
            string item = Item(t.gameObject);
            if (item != null)
            {
                GameObject panel = t.parent != null ? t.parent.gameObject : t.gameObject;
                if (!items.ContainsKey(panel)) { panels.Add(panel); items[panel] = new List<string>(); }
                items[panel].Add(item);
                // A button's or toggle's own texts (label, badge) are part of it.
                if (item.StartsWith("[")) return;
            }
            foreach (Transform child in t) Collect(child, panels, items);
        }

        static string Item(GameObject go)
        {
            string name = go.name;
            Selectable s = go.GetComponent<Selectable>();
            if (s is Button) return Usable(s) ? "[" + name + Labels(go) + "]" : null;
            if (s is Toggle) return Usable(s) ? "[" + (((Toggle)s).isOn ? "x" : " ") + "] " + name + Labels(go) : null;
            if (s is Switch)
            {
                CustomSwitch custom = go.GetComponent<CustomSwitch>();
                bool on = custom != null ? custom.isSwitchOn : ((Switch)s).isOn;
                return Usable(s) ? "<" + name + ": " + (on ? "on" : "off") + ">" : null;
            }
            if (s is InputField) return Usable(s) ? name + " <\"" + ((InputField)s).text + "\">" : null;
            if (s is Slider)
            {
                Slider slider = (Slider)s;
                return name + " " + Number(slider.value) + "/" + Number(slider.maxValue);
            }
            Image image = go.GetComponent<Image>();
            if (image != null && Bars.Contains(image) && image.isActiveAndEnabled)
                return name + " " + Mathf.RoundToInt(image.fillAmount * 100f) + "%";
            string text = Shown(go.GetComponent<Text>());
            return text == null ? null : name + " " + text;
        }

        // The visible texts under a button or toggle, quoted.
        static string Labels(GameObject go)
        {
            var sb = new StringBuilder();
            foreach (GameObject part in Walk(go.transform))
            {
                string text = Shown(part.GetComponent<Text>());
                if (text != null) sb.Append(' ').Append(text);
            }
            return sb.ToString();
        }

        static string Shown(Text text)
        {
            if (text == null || !text.isActiveAndEnabled) return null;
            string shown = Regex.Replace(text.text, "<[^>]*>", "").Replace("\n", " / ").Trim();
            return shown.Length == 0 ? null : "\"" + shown + "\"";
        }

        public static bool Usable(Selectable s) { return s.IsActive() && s.IsInteractable(); }

        static string Number(float v) { return v.ToString("0.##", CultureInfo.InvariantCulture); }
    }
}
