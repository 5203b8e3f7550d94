/*
 * Tests for the smaller helpers: the decimal-places blocker on text boxes and ViewProfile's
 * registry storage of layout values. They also cover ToolClass type checks, URL parts, value
 * conversion, copying between rows and objects by member name, and line-end rewriting, plus
 * DateTimeManger's interval counts. The nested classes supply an inheritance chain and pairs of
 * objects whose members share names but mix properties with fields and differ in type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Galnevio.WinFormsHelper.Classes;
using Microsoft.Win32;
using WinFormsHelper.Classes;
using Xunit;
using Interval = Galnevio.WinFormsHelper.Classes.DateTimeManger.DateInterval;

namespace Galnevio.WinFormsHelper.Tests
{
    public class HelpersTests
    {
        public class Base { }
        public class Middle : Base { }
        public class Leaf : Middle { }

        /// <summary>
        /// Record and Other swap properties and fields for the same names, and ID is int? here but
        /// long there, so copying must match by name across both kinds and convert the value.
        /// </summary>
        public class Record
        {
            public List<string> Tags { get; set; }
            public int? ID { get; set; }
            public string Name { get; set; }
            public DateTime When;
            public string Note;
            public List<Record> Children { get; set; }
        }

        public class Other
        {
            public long ID { get; set; }
            public string Name;
            public string Note { get; set; }
            public List<Record> Children;
        }

        [Fact]
        public void DecimalBlockerKeepsTwoDecimalPlacesWhileTyping()
        {
            TextBox box = new TextBox(), threePlaces = new TextBox();
            new TextBoxDecimalPlacesBlocker().AddHandler(box);
            new TextBoxDecimalPlacesBlocker { DecimalPlace = 3 }.AddHandler(threePlaces);
            using (Ui.Show(box, threePlaces))
            {
                // Each case gives the box, its text, the caret position and the expected text.
                // Past the allowed places, the digit left of the caret is cut: 1,523 with the
                // caret at 3 loses the 5 and becomes 1,23. Both comma and dot count as separators.
                foreach (Tuple<TextBox, string, int, string> typed in new[] {
                    Tuple.Create(box, "12,345", 6, "12,34"), Tuple.Create(box, "12.345", 6, "12.34"), Tuple.Create(box, "1,523", 3, "1,23"), Tuple.Create(box, "1,5", 3, "1,5"),
                    Tuple.Create(threePlaces, "12,3456", 7, "12,345"), Tuple.Create(threePlaces, "1,523", 3, "1,523") })
                {
                    typed.Item1.Text = typed.Item2;
                    typed.Item1.SelectionStart = typed.Item3;
                    Ui.Call(typed.Item1, typeof(Control), "OnKeyUp", new KeyEventArgs(Keys.D5));
                    Assert.Equal(typed.Item4, typed.Item1.Text);
                }
            }
        }

        [Fact]
        public void ViewProfileWritesAndReadsLayoutValues()
        {
            // A random subkey keeps runs apart, and the finally block deletes the whole subtree
            // even when an assert fails.
            ViewProfile profile = new ViewProfile("GalnevioTests\\" + Guid.NewGuid().ToString("N"));
            try
            {
                // Missing values read back as Rectangle.Empty, an empty string, and 0 for ReadInt.
                Assert.Equal(Rectangle.Empty, profile.Read("Window"));
                Assert.Equal("", profile.ReadString("Title"));
                profile.Write("Window", new Rectangle(10, 20, 300, 400));
                profile.Write("Splitter", new Point(5, 6));
                profile.Write("Column", 77);
                profile.Write("Title", "Orders");
                // SubKey is the full path starting with Names.Software; cutting that prefix gives
                // back the name the constructor takes, so the second profile reads the same key.
                ViewProfile again = new ViewProfile(profile.SubKey.Substring(Names.Software.Length));
                Assert.Equal(new Rectangle(10, 20, 300, 400), again.Read("Window"));
                Assert.Equal(new Point(5, 6), again.ReadPoint("Splitter"));
                Assert.Equal(77, again.ReadInt("Column"));
                Assert.Equal("Orders", again.ReadString("Title"));
                Assert.Equal(0, again.ReadInt("Missing"));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(profile.SubKey, false);
            }
        }

        [Fact]
        public void InheritanceChecksAndHttpPathParts()
        {
            // IsClassInheritedFrom accepts any ancestor of an instance's type; IsTypeInheritedFrom
            // counts a type as inheriting from itself and returns false toward a subtype.
            Assert.True(ToolClass.IsClassInheritedFrom(new Leaf(), typeof(Middle)));
            Assert.True(ToolClass.IsClassInheritedFrom(new Leaf(), typeof(Base)));
            Assert.True(ToolClass.IsTypeInheritedFrom(typeof(Leaf), typeof(Leaf)));
            Assert.False(ToolClass.IsTypeInheritedFrom(typeof(Middle), typeof(Leaf)));

            string path = "http://host:81/app/page.aspx";
            // The server part keeps the port, and backslashes are accepted as separators as well.
            Assert.Equal("host:81", ToolClass.GetHTTPServer(path));
            Assert.Equal("host", ToolClass.GetHTTPServer("http:\\\\host\\app"));
            Assert.Equal("app", ToolClass.GetHTTPAppName(path));
            Assert.Equal("", ToolClass.GetHTTPAppName("http://host"));
            // Without the third argument the port is dropped along with the old server; with true
            // it is kept.
            Assert.Equal("http://other/app/page.aspx", ToolClass.ReplaceHTTPServer(path, "other"));
            Assert.Equal("http://other:81/app/page.aspx", ToolClass.ReplaceHTTPServer(path, "other", true));
            // Text without a scheme gives an empty result, and so does a URL without an app part
            // passed to ReplaceHTTPAppname.
            Assert.Equal("", ToolClass.ReplaceHTTPServer("host", "other"));
            Assert.Equal("http://host:81/shop/page.aspx", ToolClass.ReplaceHTTPAppname(path, "shop"));
            Assert.Equal("", ToolClass.ReplaceHTTPAppname("http://host", "shop"));
        }

        [Fact]
        public void ValuesConvertBetweenTypes()
        {
            // Names and numbers both become enum values, Nullable targets convert to their inner
            // type, null stays null, Guid and Version parse from text, and an unconvertible value
            // comes back as the same object.
            Assert.Equal(DayOfWeek.Friday, ToolClass.SimpleChangeType("Friday", typeof(DayOfWeek)));
            Assert.Equal(DayOfWeek.Friday, ToolClass.SimpleChangeType(5, typeof(DayOfWeek)));
            Assert.Equal(5, ToolClass.SimpleChangeType("5", typeof(int?)));
            Assert.Null(ToolClass.SimpleChangeType(null, typeof(int?)));
            Assert.Null(ToolClass.SimpleChangeType(null, typeof(string)));
            Guid guid = Guid.NewGuid();
            Assert.Equal(guid, ToolClass.SimpleChangeType(guid.ToString(), typeof(Guid)));
            Assert.Equal(new Version(1, 2, 3), ToolClass.SimpleChangeType("1.2.3", typeof(Version)));
            Assert.Equal(2L, ToolClass.SimpleChangeType(2, typeof(long)));
            object unconvertible = new Base();
            Assert.Same(unconvertible, ToolClass.SimpleChangeType(unconvertible, typeof(int)));

            // Group separators and a decimal point are accepted; null gives false.
            Assert.True(ToolClass.IsNumeric("1,000.5"));
            Assert.False(ToolClass.IsNumeric("abc"));
            Assert.False(ToolClass.IsNumeric(null));

            Assert.Equal(5, ToolClass.ConvertType(typeof(int), "5"));
            // For a byte[] target the value becomes a single byte.
            Assert.Equal((byte)7, ToolClass.ConvertType(typeof(byte[]), 7));
            Assert.Equal("1", ToolClass.ConvertType(typeof(string), 1));
            // An unsupported target throws a plain Exception; Assert.Throws requires that exact
            // type, not a subclass.
            Assert.Throws<Exception>(() => ToolClass.ConvertType(typeof(object), 1));
            // Both values are converted to the given type first, so 1 and "1" are equal as int?,
            // while 1.5 and 1.25 stay different as decimal.
            Assert.True(ToolClass.ObjectsValuesEqual(typeof(int?), 1, "1"));
            Assert.False(ToolClass.ObjectsValuesEqual(typeof(decimal), 1.5m, 1.25));
            Assert.Throws<Exception>(() => ToolClass.ObjectsValuesEqual(typeof(Base), 1, 1));
            Assert.True(ToolClass.IsGeneric(typeof(DateTime), null, null));
            Assert.False(ToolClass.IsGeneric(typeof(Base), null, null));
        }

        [Fact]
        public void RowsAndObjectsCopyByMemberName()
        {
            DataTable table = new DataTable();
            table.Columns.Add("ID", typeof(long));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("When", typeof(DateTime));
            table.Columns.Add("Note", typeof(string));
            // ID is long in the table but int? on Record, and the DBNull Name must overwrite "old"
            // with null.
            table.Rows.Add(4L, DBNull.Value, new DateTime(2020, 5, 6), "note");
            Record record = new Record { Name = "old" };
            Assert.Same(record, ToolClass.DataRowToObject(table.Rows[0], record));
            Assert.Equal(4, record.ID);
            Assert.Null(record.Name);
            Assert.Equal(new DateTime(2020, 5, 6), record.When);
            Assert.Equal("note", record.Note);

            table.Columns.Add("Children", typeof(string));
            table.Rows[0]["Children"] = "not a list";
            table.Rows[0]["Name"] = "kept going";
            // A string in Children can't go into a List<Record>, so one message box from the
            // properties step is collected, and Name is still updated.
            List<string> boxes = Ui.AnswerBoxes(() => ToolClass.DataRowToObject(table.Rows[0], record));
            Assert.Contains("DataRowToObject (properties)", Assert.Single(boxes));
            Assert.Equal("kept going", record.Name);

            Other other = new Other { ID = 9, Name = "from field", Note = "from property", Children = new List<Record>() };
            // Members are matched by name between fields and properties in both directions; long 9
            // goes into int? ID, and the list is passed by reference, not cloned.
            ToolClass.TryCopyObjectToObject(other, record);
            Assert.Equal(9, record.ID);
            Assert.Equal("from field", record.Name);
            Assert.Equal("from property", record.Note);
            Assert.Same(other.Children, record.Children);
            Other copy = new Other();
            ToolClass.TryCopyObjectToObject(record, copy);
            Assert.Same(record.Children, copy.Children);
            // A null source must not throw.
            ToolClass.TryCopyObjectToObject(null, record);
        }

        [Fact]
        public void NormalizeStringsRewritesLineEndsThroughLists()
        {
            // Lone \n becomes \r\n in both properties and fields, and the walk goes into lists of
            // objects; Tags, a list of strings, must not stop it.
            Record record = new Record { Tags = new List<string> { "t" }, Name = "a\nb", Note = "c\nd", Children = new List<Record> { new Record { Name = "e\nf" } } };
            ToolClass.NormalizeStrings(record);
            Assert.Equal("a\r\nb", record.Name);
            Assert.Equal("c\r\nd", record.Note);
            Assert.Equal("e\r\nf", record.Children[0].Name);
            // Explicit from and to strings turn each \r\n into a space.
            ToolClass.NormalizeStrings(record, "\r\n", " ");
            Assert.Equal("a b", record.Name);
            Assert.Equal("c d", record.Note);
            Assert.Equal("e f", record.Children[0].Name);
        }

        [Fact]
        public void DateDiffCountsFixedLengthIntervals()
        {
            DateTime start = new DateTime(2020, 1, 1);
            DateTime end = start.AddDays(100).AddHours(3).AddMilliseconds(250);
            // The span is 100 days, 3 hours and 250 ms: 100*24+3 = 2403 hours, *60 = 144180
            // minutes, *60 = 8650800 seconds, *1000+250 ms, and 100/7 = 14 weeks.
            Assert.Equal(100, DateTimeManger.DateDiff(Interval.Day, start, end));
            Assert.Equal(2403, DateTimeManger.DateDiff(Interval.Hour, start, end));
            Assert.Equal(144180, DateTimeManger.DateDiff(Interval.Minute, start, end));
            Assert.Equal(8650800, DateTimeManger.DateDiff(Interval.Second, start, end));
            Assert.Equal(8650800250, DateTimeManger.DateDiff(Interval.Milisecond, start, end));
            Assert.Equal(14, DateTimeManger.DateDiff(Interval.Week, start, end));
            Assert.Equal(3, DateTimeManger.DateDiff(Interval.Month, start, end));
            Assert.Equal(1, DateTimeManger.DateDiff(Interval.Quarter, start, end));
            // 100 days is under a year, while 365 days counts as one.
            Assert.Equal(0, DateTimeManger.DateDiff(Interval.Year, start, end));
            Assert.Equal(1, DateTimeManger.DateDiff(Interval.Year, start, start.AddDays(365)));
            // Swapping start and end gives a negative count.
            Assert.Equal(-3, DateTimeManger.DateDiff(Interval.Month, end, start));
            // The date comes from the first value, and the time, down to milliseconds, from the
            // second.
            Assert.Equal(new DateTime(2021, 2, 3, 4, 5, 6, 7),
                DateTimeManger.SetDateTimeParts(new DateTime(2021, 2, 3, 23, 59, 59), new DateTime(1999, 1, 1, 4, 5, 6, 7)));
        }
    }
}
