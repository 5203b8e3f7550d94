using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Windows.Forms;

namespace WinFormsHelper.Classes
{
    public class TextBoxDecimalPlacesBlocker
    {
        /// <summary>
        /// Holds only the control from the most recent AddHandler call.
        /// </summary>
        private Control txtBox;

        /// <summary>
        /// Количество знаков после запятой на которые надо ограничивать
        /// </summary>
        private int _decimalPlace = 2;
        public int DecimalPlace
        {
            get { return _decimalPlace; }
            set { _decimalPlace = value; }
        }

        #region Конструкторы

        /// <summary>
        /// Конструктор ограичителя
        /// </summary>
        public TextBoxDecimalPlacesBlocker()
        {
        }

        #endregion

        public void AddHandler(Control control)
        {
            try
            {
                txtBox = control;

                // Clearing first means repeated AddHandler calls leave exactly one KeyUp handler
                // on the control.
                RemoveHandler(control);

                txtBox.KeyUp += new KeyEventHandler(txtBox_KeyUp);
            }
            catch
            {
            }
        }

        public void RemoveHandler(Control control)
        {
            try
            {
                // Reads the private static key under which Control stores its KeyUp handlers. The
                // whole lookup depends on that non-public field, and any failure is silently
                // swallowed.
                FieldInfo eventKeyUpField = typeof(System.Windows.Forms.Control).GetField("EventKeyUp",
                                      BindingFlags.Static | BindingFlags.NonPublic);

                object eventKeyUp = eventKeyUpField.GetValue(control);

                PropertyInfo eventsProperty = control.GetType().GetProperty("Events",
                                                                     BindingFlags.NonPublic | BindingFlags.Instance);
                
                EventHandlerList list = (EventHandlerList)eventsProperty.GetValue(control, null);

                // Removes only this class's own KeyUp handler stored under that key; handlers
                // attached by other code stay.
                list.RemoveHandler(eventKeyUp, new KeyEventHandler(txtBox_KeyUp));
            }
            catch
            {
            }
        }

        private void RemoveEvents(Control b)
        {
        }

        private void txtBox_KeyUp(object sender, KeyEventArgs e)
        {
            // The sender must be a TextBox. This cast is outside the try block.
            TextBox box = (TextBox)sender;

            string symbol = ",";

            int index = box.Text.IndexOf(",");

            // The dot is looked for only when the text has no comma.
            if (index == -1)
            {
                index = box.Text.IndexOf(".");
                symbol = ".";
            }

            try
            {
                // переменная для сохранения текущей позиции курсора
                // если проверка пройдена то должно произойти добавление цифры т.е. позиция курсора увеличется на 1
                // предназначено для коррекции позиции курсора при удалении символов
                if (((e.KeyCode >= Keys.D0) && (e.KeyCode <= Keys.D9)) || ((e.KeyCode >= Keys.NumPad0) && (e.KeyCode <= Keys.NumPad9)))
                {
                    // здесь непосредственно проверка и граничение количества знаков после запятой

                    // если не Backspace и там есть запятая
                    if ((e.KeyCode != Keys.Back) && (index != -1))
                    {
                        // The caret position is saved before Text is replaced, because the new
                        // caret position is derived from it.
                        int tempPos = box.SelectionStart;

                        // если число в строке уже больше чем DecimalPlace знаков после запятой
                        if ((box.Text.Length >= (index + DecimalPlace + 2)) && (box.SelectionStart > index + DecimalPlace + 1))
                        {
                            // отрезаем все после запятой + DecimalPlace знаков
                            string tempStr = box.Text.Substring(0, box.Text.IndexOf(symbol) + DecimalPlace + 1);
                            // This keeps DecimalPlace fraction digits. For example, with two,
                            // "12,345" with the caret at 6 becomes "12,34".
                            box.Text = tempStr;

                            box.SelectionStart = tempStr.Length;
                            e.Handled = true;
                        }
                        // если курсор после запятой (то есть после подстановки впереди цифры мы выходим за границы DecimalPlace знаков)
                        // убираем крайнюю цифру, чтобы число втолкнулось с предпоследний цифры после запятой
                        else if ((box.SelectionStart >= (index + 1)) && (box.SelectionStart < box.Text.Length) && (!e.Handled) &&
                            (((box.Text.Length) - (index + 1)) != DecimalPlace))
                        {
                            // убираем крайний знак
                            string tempStr = box.Text.Remove(box.SelectionStart - 1, 1);
                            // This drops the character just before the caret, which is the digit
                            // just typed. For example, "1,523" with the caret at 3 becomes "1,23"
                            // with the caret at 2.
                            box.Text = tempStr;

                            box.SelectionStart = tempPos - 1;

                            // обрабатываем
                            e.Handled = true;
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
