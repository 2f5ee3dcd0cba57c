/*
 * Models root-page menu entries: each RootPageMenuItem holds a page type to navigate to, an icon
 * name, a badge count and status text, and raises change notifications so bound views refresh when
 * the badge or status changes. Every other constructor chains into the first one, filling in a
 * zero badge, an empty icon, or a MenuItem or NotAvailable menu type. RootPageGridMenuItem groups
 * several entries into one list.
 */
using System;
using System.Collections.Generic;
using GalbeRio.Views.Common.Menu.Selector;

namespace GalbeRio.Views.Common.Menu
{
    public class RootPageMenuItem : MenuItem
    {
        private int _badgeCount;

        public Type TargetType { get; set; }

        public string IconName { get; set; }

        public int BadgeCount
        {
            get { return _badgeCount; }
            set
            {
                _badgeCount = value;
                OnPropertyChanged(nameof(BadgeCount));
            }
        }

        /// <summary>
        /// Starts empty so IsStatusTextVisible is false until text is set.
        /// </summary>
        private string _statusText = string.Empty;

        public string StatusText
        {
            get { return _statusText; }
            set
            {
                _statusText = value;
                OnPropertyChanged(nameof(StatusText));
                // IsStatusTextVisible is computed from StatusText, so it is raised here too, or
                // bound visibility would not update.
                OnPropertyChanged(nameof(IsStatusTextVisible));
            }
        }

        /// <summary>
        /// Shows only for PatrolSites entries. For example, "3 open" on any other entry stays
        /// hidden.
        /// </summary>
        public bool IsStatusTextVisible => MenuItemEnum == MenuItemEnum.PatrolSites && !string.IsNullOrEmpty(StatusText);

        public RootPageMenuItem(string title, Type targetType, RootPageMenuType rootPageMenuType,
            MenuItemEnum menuItem = MenuItemEnum.NotAvailable, int bagdeCount = 0, string iconName = "")
        {
            TargetType = targetType;
            BadgeCount = bagdeCount;
            IconName = iconName;
            Title = title;
            RootPageMenuType = rootPageMenuType;
            MenuItemEnum = menuItem;
        }

        public RootPageMenuItem(string title, Type targetType, RootPageMenuType rootPageMenuType,
            MenuItemEnum menuItemEnum, string iconName = "") : this(title, targetType, rootPageMenuType, menuItemEnum,
            0, iconName)
        {
        }

        public RootPageMenuItem(string title, Type targetType, RootPageMenuType rootPageMenuType,
            MenuItemEnum menuItemEnum) : this(title, targetType, rootPageMenuType, menuItemEnum, 0, "")
        {
        }

        public RootPageMenuItem(string title, Type targetType, MenuItemEnum menuItemEnum, int badgeCount = 0) : this(
            title, targetType, RootPageMenuType.MenuItem, menuItemEnum, badgeCount)
        {
        }

        /// <summary>
        /// These entries have no page type and use the NotAvailable menu type.
        /// </summary>
        public RootPageMenuItem(string title, MenuItemEnum adminItem, string iconName) : this(title, null,
            RootPageMenuType.NotAvailable, adminItem, 0, iconName)
        {
        }
    }

    public class RootPageGridMenuItem : MenuItem
    {
        public List<RootPageMenuItem> Items { get; set; }
    }
}
