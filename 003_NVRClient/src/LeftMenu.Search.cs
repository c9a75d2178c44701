using System;
using System.Windows.Forms;

namespace NVRClient
{
    /// <summary>
    /// LeftMenu's search page: the cameras to play back, the calendar and the play buttons.
    /// </summary>
    public partial class LeftMenu : UserControl
    {
        public event EventHandler Event_DaySelected;
        public event EventHandler Event_MonthChanged;
        public event EventHandler Event_btnPlayControl;

        public void MarkingCalendar(int nYear, int nMonth, byte[] byDay) { }
        public void SelectDate(DateTime dt) { }
        public void ResetCalendar() { }
        public void ClearSelectionCalendar() { }
        public void ClearTvSearch() { }

        private void InitSearchPage() { }
    }
}
