// Stand-in for Pabo.Calendar, the month-calendar control PlayControls (NVRClient) and MainForm
// (InstantPlayer) use, built on the framework's MonthCalendar. AddDateInfo marks dates (in bold;
// their colours are kept), SelectDate selects a day and raises DaySelected as a click on it does,
// and a change of the shown month, by ActiveMonth or by the user, raises MonthChanged. The style
// groups (Header, Footer, Weekdays, Weeknumbers, Month) are kept.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Pabo.Calendar
{
    public enum mcSelectionMode { None, One }
    public enum mcTextAlign { Left, Center, Right }
    public enum mcTodayFormat { ShortDate, LongDate }
    public enum mcGradientMode { None, Horizontal, Vertical }

    public class DaySelectedEventArgs : EventArgs
    {
        /// <summary>The selected days, each as DateTime.Parse reads it.</summary>
        public string[] Days { get; private set; }

        public DaySelectedEventArgs(string[] days)
        {
            Days = days;
        }
    }

    public delegate void DaySelectedEventHandler(object sender, DaySelectedEventArgs e);

    public class MonthChangedEventArgs : EventArgs
    {
        public int Year { get; private set; }
        public int Month { get; private set; }

        public MonthChangedEventArgs(int year, int month)
        {
            Year = year;
            Month = month;
        }
    }

    public delegate void MonthChangedEventHandler(object sender, MonthChangedEventArgs e);

    /// <summary>A date to mark.</summary>
    public class DateItem
    {
        public DateTime Date { get; set; }
        public Color BackColor1 { get; set; }
        public bool BoldedDate { get; set; }
        public bool Enabled { get; set; }
    }

    /// <summary>The shown month; setting either part shows that month.</summary>
    public class ActiveMonth
    {
        readonly MonthCalendar m_owner;
        int m_nMonth = DateTime.Today.Month;
        int m_nYear = DateTime.Today.Year;

        internal ActiveMonth(MonthCalendar owner)
        {
            m_owner = owner;
        }

        public int Month
        {
            get { return m_nMonth; }
            set { m_nMonth = value; m_owner.ShowMonth(); }
        }

        public int Year
        {
            get { return m_nYear; }
            set { m_nYear = value; m_owner.ShowMonth(); }
        }

        internal void Set(int year, int month)
        {
            m_nYear = year;
            m_nMonth = month;
        }
    }

    /// <summary>The style of a text band (header, footer, weekdays, week numbers).</summary>
    public class TextStyle
    {
        public Color BackColor1 { get; set; }
        public Color BackColor2 { get; set; }
        public Color TextColor { get; set; }
        public Font Font { get; set; }
        public mcTextAlign Align { get; set; }
        public mcTodayFormat Format { get; set; }
        public mcGradientMode GradientMode { get; set; }
    }

    public class DayColors
    {
        public Color BackColor1 { get; set; }
        public Color Date { get; set; }
        public Color Text { get; set; }
    }

    public class BoxColors
    {
        public Color BackColor { get; set; }
        public Color Border { get; set; }
    }

    public class WeekendColors
    {
        public Color BackColor1 { get; set; }
        public Color Date { get; set; }
        public bool Saturday { get; set; }
    }

    public class MonthColors
    {
        public Color BackColor1 { get; set; }
        public DayColors Days { get; private set; }
        public BoxColors Focus { get; private set; }
        public BoxColors Selected { get; private set; }
        public WeekendColors Weekend { get; private set; }

        public MonthColors()
        {
            Days = new DayColors();
            Focus = new BoxColors();
            Selected = new BoxColors();
            Weekend = new WeekendColors();
        }
    }

    /// <summary>The style of the days' area.</summary>
    public class MonthStyle
    {
        public Image BackgroundImage { get; set; }
        public Font DateFont { get; set; }
        public Font TextFont { get; set; }
        public bool FormatTrailing { get; set; }
        public MonthColors Colors { get; private set; }

        public MonthStyle()
        {
            Colors = new MonthColors();
        }
    }

    public class MonthCalendar : System.Windows.Forms.MonthCalendar
    {
        readonly List<DateItem> m_dateInfo = new List<DateItem>();
        int m_nShownYear;
        int m_nShownMonth;
        bool m_bSelecting;

        public event DaySelectedEventHandler DaySelected;
        public event MonthChangedEventHandler MonthChanged;

        public ActiveMonth ActiveMonth { get; private set; }
        public TextStyle Header { get; private set; }
        public TextStyle Footer { get; private set; }
        public TextStyle Weekdays { get; private set; }
        public TextStyle Weeknumbers { get; private set; }
        public MonthStyle Month { get; private set; }
        public ImageList ImageList { get; set; }
        /// <summary>Kept only: the framework calendar is not limited by them.</summary>
        public new DateTime MinDate { get; set; }
        public new DateTime MaxDate { get; set; }
        public mcSelectionMode SelectionMode { get; set; }
        public bool SelectTrailingDates { get; set; }
        public bool ShowTrailingDates { get; set; }

        /// <summary>The marked dates, as last given to AddDateInfo.</summary>
        public DateItem[] DateInfo
        {
            get { return m_dateInfo.ToArray(); }
        }

        public MonthCalendar()
        {
            ActiveMonth = new ActiveMonth(this);
            Header = new TextStyle();
            Footer = new TextStyle();
            Weekdays = new TextStyle();
            Weeknumbers = new TextStyle();
            Month = new MonthStyle();
            MaxSelectionCount = 1;
            // At the usual 8.25 pt, Mono's calendar draws no day numbers (their line is taller than
            // its cells); at 8 pt it does.
            Font = new Font(FontFamily.GenericSansSerif, 8f);
            m_nShownYear = ActiveMonth.Year;
            m_nShownMonth = ActiveMonth.Month;
        }

        /// <summary>
        /// Shows the month ActiveMonth names, raising MonthChanged when it is another one.
        /// </summary>
        internal void ShowMonth()
        {
            int year = ActiveMonth.Year, month = ActiveMonth.Month;
            if (month < 1 || month > 12 || year < 1753 || year > 9998)
                return;
            if (year == m_nShownYear && month == m_nShownMonth)
                return;
            m_nShownYear = year;
            m_nShownMonth = month;
            DateTime first = new DateTime(year, month, 1);
            m_bSelecting = true;
            SetDate(first);
            m_bSelecting = false;
            if (MonthChanged != null)
                MonthChanged(this, new MonthChangedEventArgs(year, month));
        }

        /// <summary>Marks dates.</summary>
        public void AddDateInfo(DateItem[] items)
        {
            foreach (DateItem item in items)
            {
                m_dateInfo.Add(item);
                if (item.BoldedDate)
                    AddBoldedDate(item.Date);
            }
            UpdateBoldedDates();
        }

        /// <summary>Removes every mark.</summary>
        public void ResetDateInfo()
        {
            m_dateInfo.Clear();
            RemoveAllBoldedDates();
            UpdateBoldedDates();
        }

        public void ClearSelection()
        {
        }

        /// <summary>
        /// Selects the day and raises DaySelected; shows its month first when another one shows.
        /// </summary>
        public void SelectDate(DateTime date)
        {
            ActiveMonth.Set(date.Year, date.Month);
            ShowMonth();
            m_bSelecting = true;
            SetDate(date);
            m_bSelecting = false;
            OnDaySelected(date);
        }

        void OnDaySelected(DateTime date)
        {
            if (DaySelected != null)
                DaySelected(this, new DaySelectedEventArgs(new string[] { date.ToString("yyyy-MM-dd") }));
        }

        /// <summary>A day the user clicked.</summary>
        protected override void OnDateSelected(DateRangeEventArgs drevent)
        {
            base.OnDateSelected(drevent);
            if (!m_bSelecting)
                OnDaySelected(drevent.Start);
        }

        /// <summary>A month the user moved to.</summary>
        protected override void OnDateChanged(DateRangeEventArgs drevent)
        {
            base.OnDateChanged(drevent);
            if (!m_bSelecting && (drevent.Start.Year != m_nShownYear || drevent.Start.Month != m_nShownMonth))
            {
                ActiveMonth.Set(drevent.Start.Year, drevent.Start.Month);
                ShowMonth();
            }
        }
    }
}
