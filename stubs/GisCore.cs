// Stand-in for the map host's plug-in framework (GisCore), written from the plug-in's calls:
// the plug-in base and its event manager, the menu parts, the plug-in interfaces and the small WPF helpers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;

namespace GisCore
{
    public interface IPluginInfo
    {
    }

    /// <summary>
    /// The base the host drives: MEF satisfies the imports, the host calls Initialized once all plug-ins are
    /// loaded, and the event manager hands on the events the plug-in registered for.
    /// </summary>
    public abstract class SinglePlugin : IPluginInfo, IPartImportsSatisfiedNotification, IDisposable
    {
        [Import]
        protected PluginEventManager _eventManager;

        public abstract string Title { get; }

        public abstract void OnImportsSatisfied();

        public abstract void Initialized();

        public abstract void NotifyEvent(IPluginInfo sender, PluginEvent e);

        public void Dispose()
        {
            Dispose(true);
        }

        protected abstract void Dispose(bool disposing);
    }

    /// <summary>
    /// Delivers a raised event to NotifyEvent of each plug-in registered for its name.
    /// </summary>
    [Export]
    public class PluginEventManager
    {
        private readonly Dictionary<string, List<SinglePlugin>> _registrations = new Dictionary<string, List<SinglePlugin>>();

        public void RegisterEvent(SinglePlugin plugin, string name)
        {
            lock (_registrations)
            {
                if (!_registrations.ContainsKey(name)) _registrations[name] = new List<SinglePlugin>();
                _registrations[name].Add(plugin);
            }
        }

        public void RaiseEvent(IPluginInfo sender, PluginEvent pluginEvent)
        {
            List<SinglePlugin> plugins;
            lock (_registrations)
            {
                if (!_registrations.TryGetValue(pluginEvent.Name, out plugins)) return;
                plugins = new List<SinglePlugin>(plugins);
            }
            foreach (var plugin in plugins)
            {
                plugin.NotifyEvent(sender, pluginEvent);
            }
        }
    }

    public class PluginEvent
    {
        public PluginEvent(string name)
        {
            Name = name;
            Data = new Dictionary<string, object>();
        }

        public string Name { get; private set; }

        public Dictionary<string, object> Data { get; private set; }
    }

    public class PluginEventException : Exception
    {
        public PluginEventException(string message) : base(message)
        {
        }
    }

    public enum MenuControlType
    {
        RibbonGroup
    }

    public class MenuControlRegistration
    {
        public string Path { get; set; }

        public int Index { get; set; }

        public MenuControlType MenuType { get; set; }
    }

    /// <summary>
    /// A part of the host's menu; its Control is built once from GetRegistrationControl.
    /// </summary>
    public abstract class MenuControl
    {
        private FrameworkElement _control;

        public FrameworkElement Control
        {
            get { return _control ?? (_control = GetRegistrationControl()); }
        }

        protected abstract MenuControlRegistration GetRegistration();

        protected abstract FrameworkElement GetRegistrationControl();
    }

    public static class PropertyChangedExtension
    {
        /// <summary>
        /// Raises PropertyChanged for the property that the expression names, with the expression's owner as sender.
        /// </summary>
        public static void Raise<T>(this PropertyChangedEventHandler handler, Expression<Func<T>> property)
        {
            if (handler == null) return;
            var member = (MemberExpression)property.Body;
            handler(((ConstantExpression)member.Expression).Value, new PropertyChangedEventArgs(member.Member.Name));
        }
    }
}

namespace GisCore.Collections
{
    /// <summary>
    /// Makes its changes on the thread that created it (the UI thread), whichever thread asks for them.
    /// </summary>
    public class DispatchingObservableCollection<T> : ObservableCollection<T>
    {
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        protected override void InsertItem(int index, T item)
        {
            Dispatch(() => base.InsertItem(index, item));
        }

        protected override void RemoveItem(int index)
        {
            Dispatch(() => base.RemoveItem(index));
        }

        protected override void ClearItems()
        {
            Dispatch(() => base.ClearItems());
        }

        private void Dispatch(Action change)
        {
            if (_context == null) change();
            else _context.Send(state => change(), null);
        }
    }
}

namespace GisCore.PluginInterfaces
{
    public interface IPluginWindow
    {
    }

    public interface IMapPlugin
    {
        bool IsBusy { get; set; }

        event Action<Envelope, double, double> MapExtentChanged;

        void RegisterLayer(GraphicsLayer layer);

        void RegisterControlToMainGrid(UIElement control);

        void VisibilityLayer(string layerId, bool visible);

        void ZoomTo(double x, double y, double scale);
    }

    public interface IControlManager
    {
        MenuControl GetMenuControl(Type type);
    }
}

namespace GisCore.PluginProperties
{
    public abstract class APluginProperties<T>
    {
        public abstract UserControl GetControl();

        public abstract IPluginInfo GetPluginInfo();
    }
}

namespace GisCore.WPF
{
    /// <summary>
    /// A command whose enabling WPF asks again on each requery (input, focus, command execution).
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}

namespace GisCore.Utils
{
    public static class MessageBoxHelper
    {
        public static void ShowInfoMB(string text, string caption)
        {
            MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void ShowErrorMB(string text, string caption)
        {
            MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}

namespace GisCore.Extensions.StringExtension
{
    public static class StringExtension
    {
        /// <summary>
        /// Splits a distance such as "2.5 km" into its number (2.5) and its unit ("km"; null when none is written).
        /// </summary>
        public static double ParseDistance(this string text, out string unit)
        {
            var trimmed = text.Trim();
            int i = 0;
            while (i < trimmed.Length && !char.IsLetter(trimmed[i])) i++;
            unit = i < trimmed.Length ? trimmed.Substring(i) : null;
            return double.Parse(trimmed.Substring(0, i));
        }
    }
}
