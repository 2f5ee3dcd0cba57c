/*
 * Declares TableView subclasses that add almost nothing to TableView. Five of them expose a
 * ScrollToRowDelegate action and a ScrollToRow method that only forwards to it, so scrolling
 * happens only once other code assigns the delegate. CustomFixedTableView carries a
 * HasSectionHeader flag, and the rest are empty.
 */
using System;
using Xamarin.Forms;

namespace GalbeRio.CustomControls
{
    public class CustomTableView : TableView
    {
        public CustomTableView()
        {
        }
    }

    public class ShiftsTableView : TableView
    {
        public ShiftsTableView()
        {
        }
    }

    public class CustomFixedTableView : TableView
    {

        /// <summary>
        /// A public field, not a bindable property, so changing it raises no change notification;
        /// it starts as true.
        /// </summary>
        public bool HasSectionHeader = true;

        public CustomFixedTableView()
        {
        }
    }

    public class ChatTableView : TableView
    {
        /// <summary>
        /// Receives the item index, the section index and the animated flag in that order; while it
        /// is null, ScrollToRow does nothing.
        /// </summary>
        public Action<int, int, bool> ScrollToRowDelegate { get; set; }

        /// <summary>
        /// The defaults target the first section without animation, so ScrollToRow(3) passes (3, 0,
        /// false) to the delegate.
        /// </summary>
        public void ScrollToRow(int itemIndex, int sectionIndex = 0, bool animated = false)
        {
            if (ScrollToRowDelegate != null)
            {
                ScrollToRowDelegate(itemIndex, sectionIndex, animated);
            }
        }
    }

    public class FormTableView : TableView
    {
        public Action<int, int, bool> ScrollToRowDelegate { get; set; }

        /// <summary>
        /// Same forwarding contract as ChatTableView.ScrollToRow.
        /// </summary>
        public void ScrollToRow(int itemIndex, int sectionIndex = 0, bool animated = false)
        {
            if (ScrollToRowDelegate != null)
            {
                ScrollToRowDelegate(itemIndex, sectionIndex, animated);
            }
        }
    }

    public class MyScheduleTableView : TableView
    {
        public Action<int, int, bool> ScrollToRowDelegate { get; set; }

        public void ScrollToRow(int itemIndex, int sectionIndex = 0, bool animated = false)
        {
            if (ScrollToRowDelegate != null)
            {
                ScrollToRowDelegate(itemIndex, sectionIndex, animated);
            }
        }
    }

    public class TimeClockTableView : TableView
    {
        public Action<int, int, bool> ScrollToRowDelegate { get; set; }

        public void ScrollToRow(int itemIndex, int sectionIndex = 0, bool animated = false)
        {
            if (ScrollToRowDelegate != null)
            {
                ScrollToRowDelegate(itemIndex, sectionIndex, animated);
            }
        }
    }

    public class TeamScheduleTableView : TableView
    {
        public TeamScheduleTableView()
        {
        }
    }

    public class ProfileTableView : TableView
    {
        public ProfileTableView()
        {
        }
    }

    public class MyTimesheetTableView : TableView
    {
        public Action<int, int, bool> ScrollToRowDelegate { get; set; }

        /// <summary>
        /// Same pattern again: the indices go to the delegate exactly as given, without being
        /// checked against the table's sections.
        /// </summary>
        public void ScrollToRow(int itemIndex, int sectionIndex = 0, bool animated = false)
        {
            if (ScrollToRowDelegate != null)
            {
                ScrollToRowDelegate(itemIndex, sectionIndex, animated);
            }
        }
    }

    public class SidePanelMenuTable : TableView
    {
        public SidePanelMenuTable()
        {


        }
    }
}
