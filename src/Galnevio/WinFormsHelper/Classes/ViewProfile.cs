/*
 * Saves and restores integers, strings, rectangles and points as named values under Software\ plus
 * a given subkey in the current user's registry hive. Each rectangle or point is split into one
 * integer value per coordinate, named by appending X, Y, Width and Height to a field name, and is
 * read back the same way. Every read and write opens the key, uses it once and closes it, so no
 * key handle is held between calls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using Microsoft.Win32;

namespace Galnevio.WinFormsHelper.Classes
{
    public class ViewProfile
    {
        public string SubKey
        {
            get { return Names.Software + subkey; }
        }

        private string subkey;

        public ViewProfile(string subkey)
        {
            this.subkey = subkey;
        }

        /// <summary>
        /// Example: fieldName "Main" reads MainX, MainY, MainWidth and MainHeight. Any that are
        /// missing come back as 0, so a rectangle that was never saved reads as empty.
        /// </summary>
        public Rectangle Read(string fieldName)
        {
            Rectangle rect = new System.Drawing.Rectangle();
            rect.X = this.ReadInt(fieldName + Names.X);
            rect.Y = this.ReadInt(fieldName + Names.Y);
            rect.Width = this.ReadInt(fieldName + Names.Width);
            rect.Height = this.ReadInt(fieldName + Names.Height);

            return rect;
        }

        public Point ReadPoint(string fieldName)
        {
            Point point = new System.Drawing.Point();
            point.X = this.ReadInt(fieldName + Names.X);
            point.Y = this.ReadInt(fieldName + Names.Y);

            return point;
        }


        public void Write(string fieldName, Rectangle rect)
        {
            this.Write(fieldName + Names.X, rect.X);
            this.Write(fieldName + Names.Y, rect.Y);
            this.Write(fieldName + Names.Width, rect.Width);
            this.Write(fieldName + Names.Height, rect.Height);
        }

        public void Write(string fieldName, Point point)
        {
            this.Write(fieldName + Names.X, point.X);
            this.Write(fieldName + Names.Y, point.Y);
        }

        /// <summary>
        /// The key is opened read-only each call and closed after the read. A missing key or value
        /// gives 0.
        /// </summary>
        public int ReadInt(string fieldName)
        {
            int i = 0;
            object ob = null;
            RegistryKey key = Registry.CurrentUser.OpenSubKey(this.SubKey);
            if (key != null)
            {
                ob = key.GetValue(fieldName);
                key.Close();
            }

            if (ob != null)
            {
                // Convert.ToInt32 also accepts a value stored as numeric text, and throws if that
                // text is not a number.
                i = Convert.ToInt32(ob);
            }
            return i;
        }

        public string ReadString(string fieldName)
        {
            string i = "";
            object ob = null;
            RegistryKey key = Registry.CurrentUser.OpenSubKey(this.SubKey);
            if (key != null)
            {
                // The cast needs a string value. A value written by Write(string, int) is a DWORD
                // and makes this throw.
                ob = (string)key.GetValue(fieldName);
                key.Close();
            }

            if (ob != null)
            {
                i = Convert.ToString(ob);
            }
            return i;
        }

        public void Write(string fieldName, int value)
        {
            // CreateSubKey opens the key for writing and creates it if it is absent. An int is
            // stored as a DWORD and a string as a string value.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(this.SubKey);

            key.SetValue(fieldName, value);
            key.Close();
        }

        public void Write(string fieldName, string value)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(this.SubKey);
            key.SetValue(fieldName, value);
            key.Close();
        }
    }
}
