using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Galnevio.WinFormsHelper.Tests
{
    /// <summary>
    /// Shows controls on a real form and answers modal message boxes from a timer.
    /// </summary>
    static class Ui
    {
        public static Form Show(params Control[] controls)
        {
            Form form = new Form();
            form.ClientSize = new System.Drawing.Size(600, 400);
            form.Controls.AddRange(controls);
            form.Show();
            Pump();
            return form;
        }

        public static void Pump(int ms = 50)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            do
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            } while (DateTime.Now < end);
        }

        public static bool PumpUntil(Func<bool> done, int ms = 3000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
            return done();
        }

        /// <summary>
        /// Opens a cell's menu over its grid as .NET's DataGridView does; Mono's grid never opens
        /// cell menus and leaves SourceControl unset.
        /// </summary>
        public static void OpenMenu(ContextMenuStrip menu, Control source, System.Drawing.Point at)
        {
            typeof(ContextMenuStrip).GetMethod("SetSourceControl", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(menu, new object[] { source });
            menu.Show(source, at);
            Pump();
        }

        public static object Call(object target, Type type, string method, params object[] args)
        {
            return type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, args.Select(a => a.GetType()).ToArray(), null)
                .Invoke(target, args);
        }

        /// <summary>
        /// Runs action and clicks the button with the given text on every message box it opens;
        /// returns the texts of the boxes.
        /// </summary>
        public static List<string> AnswerBoxes(Action action, string button = "OK")
        {
            List<string> texts = new List<string>();
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    // Mono's message box draws its text, kept in a private field.
                    FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    texts.Add((text != null ? text.GetValue(box) : "") + "|" + box.Text + "|" + string.Join("|", box.Controls.OfType<Button>().Select(c => c.Text)));
                    Button b = box.Controls.OfType<Button>().FirstOrDefault(c => c.Text.Replace("&", "") == button);
                    if (b != null)
                        b.PerformClick();
                    else
                        box.Close();
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return texts;
        }
    }
}
