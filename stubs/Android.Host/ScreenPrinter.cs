// The Android host's part (cannot run here): what the phone's screen shows, as text. Prints the visible views of
// the front activity as an indented tree (id name, type, text, state), with dialogs and new toasts on top, and
// finds visible views by their id name for the host's commands.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content.Res;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace Raldalia.Stubs.DroidHost
{
    /// <summary>Writes screens as text and finds views on them.</summary>
    public static class ScreenPrinter
    {
        /// <summary>The id name of a view ("email"), "#number" for ids without a name, null for none.</summary>
        public static string IdName(View view) =>
            view.Id == 0 || view.Id == Android.Resource.Id.Content ? null : ResourceTable.GetName(view.Id).Name ?? "#" + view.Id;

        /// <summary>The first visible view under root (itself included) with the id name, depth first; null when none.</summary>
        public static View Find(View root, string name)
        {
            if (root == null || root.Visibility != ViewStates.Visible)
            {
                return null;
            }
            if (IdName(root) == name)
            {
                return root;
            }
            return root is ViewGroup group
                ? Enumerable.Range(0, group.ChildCount).Select(i => Find(group.GetChildAt(i), name)).FirstOrDefault(v => v != null)
                : null;
        }

        /// <summary>The whole screen: the activity stack, notes, dialogs, toasts, then the front activity's views.</summary>
        public static string Print(IReadOnlyList<Activity> stack, IEnumerable<string> notes, IEnumerable<Dialog> dialogs, IEnumerable<string> toasts)
        {
            var text = new StringBuilder();
            var front = stack.LastOrDefault();
            text.AppendLine("== " + (front == null ? "(no activity)" : front.GetType().Name) + "   [stack: " + string.Join(" > ", stack.Select(a => a.GetType().Name)) + "]");
            foreach (var note in notes)
            {
                text.AppendLine("! " + note);
            }
            foreach (var dialog in dialogs)
            {
                var buttons = dialog is AlertDialog alert ? " [" + string.Join(" | ", alert.Buttons.Select(b => b.Key.ToString().ToLowerInvariant() + ": " + b.Value)) + "]" : string.Empty;
                text.AppendLine($"dialog \"{Flat(dialog.Title)}\": \"{Flat(dialog.Message)}\"{buttons}");
                Tree(text, dialog.ContentView, 1, null);
            }
            foreach (var toast in toasts)
            {
                text.AppendLine($"toast \"{Flat(toast)}\"");
            }
            Tree(text, front?.Window.DecorView, 0, null);
            return text.ToString().TrimEnd();
        }

        /// <summary>One line per visible view; containers without an id only pass their depth on to their children.</summary>
        private static void Tree(StringBuilder text, View view, int depth, string index)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                return;
            }
            var group = view as ViewGroup;
            string name = IdName(view);
            bool list = view is RecyclerView || view is ViewPager;
            if (group == null || name != null || list || index != null)
            {
                text.Append(new string(' ', depth * 2)).Append(index).Append(name ?? "-").Append(' ').Append(view.GetType().Name).AppendLine(Details(view));
                depth++;
            }
            for (int i = 0; i < (group?.ChildCount ?? 0); i++)
            {
                var child = group.GetChildAt(i);
                int? position = view is RecyclerView recycler ? recycler.GetChildAdapterPosition(child) : view is ViewPager ? i : (int?)null;
                Tree(text, child, depth, position == null ? null : "[" + position + "] ");
            }
        }

        /// <summary>Text, hint and state (checked, disabled, selected, page) of a view.</summary>
        private static string Details(View view)
        {
            var parts = new List<string>();
            if (view is TextView textView)
            {
                parts.Add("\"" + Flat(textView.Text) + "\"");
                if (textView.Text.Length == 0 && !string.IsNullOrEmpty(textView.Hint))
                {
                    parts.Add("hint \"" + Flat(textView.Hint) + "\"");
                }
            }
            if (view is CompoundButton compound)
            {
                parts.Add(compound.Checked ? "checked" : "unchecked");
            }
            if (!view.Enabled)
            {
                parts.Add("disabled");
            }
            if (view.Selected)
            {
                parts.Add("selected");
            }
            if (view is ViewPager pager)
            {
                parts.Add("page " + pager.CurrentItem);
            }
            if (view is ProgressBar progress && progress.Progress > 0)
            {
                parts.Add("progress " + progress.Progress);
            }
            return parts.Count == 0 ? string.Empty : " " + string.Join(" ", parts);
        }

        private static string Flat(string value) => (value ?? string.Empty).Replace("\n", "\\n");
    }
}
