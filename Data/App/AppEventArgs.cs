#nullable enable
using System;
using System.Collections.Generic;

namespace Com.TalmeRex.Launcher.WinX.Data.App
{
    /// <summary>
    /// App event args
    /// </summary>
    public class AppEventArgs : EventArgs
    {
        public AppEventArgs(App app) => this.App = app;
        public App App { get; private set; }
    }

    /// <summary>
    /// App list args
    /// </summary>
    public class AppListEventArgs : EventArgs
    {

        /// <summary>
        /// A null parentId means the apps do not belong to a folder context.
        /// </summary>
        public AppListEventArgs(List<App> apps, string? parentId = null)
        {
            Apps = apps;
            ParentId = parentId;
        }

        public List<App> Apps { get; }

        public string? ParentId { get; }
    }

    /// <summary>
    /// App package event args
    /// </summary>
    public class AppPackageEventArgs : EventArgs
    {
        public AppPackageEventArgs(string packageName) => PackageName = packageName;
        public string PackageName { get; private set; }
    }

    /// <summary>
    /// App package list event args
    /// </summary>
    public class AppPackageListEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AppPackageListEventArgs(List<string> packageNames) => PackageNames = packageNames;

        /// <summary>
        /// App package name list
        /// </summary>
        public List<string> PackageNames { get; private set; }
    }
}
