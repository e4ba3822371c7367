using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace teldeRa.AttachmentManager.Views.Helpers;

/// <summary>
/// Provides a helper class for executing commands when an event is raised.
/// </summary>
public static class EventToCommandHelper
{
    /// <summary>
    /// Setting Command or EventName re-attaches the handler, so either can be set first. Nothing is
    /// attached until EventName is set.
    /// </summary>
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.RegisterAttached("Command", typeof(ICommand),
        typeof(EventToCommandHelper), new PropertyMetadata(null, OnCommandChanged));

    public static readonly DependencyProperty CommandParameterProperty =
        DependencyProperty.RegisterAttached("CommandParameter", typeof(object),
        typeof(EventToCommandHelper), new PropertyMetadata(null));

    /// <summary>
    /// When true the command receives the event args and CommandParameter is ignored.
    /// </summary>
    public static readonly DependencyProperty PassEventArgsProperty =
        DependencyProperty.RegisterAttached("PassEventArgs", typeof(bool),
        typeof(EventToCommandHelper), new PropertyMetadata(false));

    public static readonly DependencyProperty EventNameProperty =
        DependencyProperty.RegisterAttached("EventName", typeof(string), 
            typeof(EventToCommandHelper), new PropertyMetadata(null, OnEventNameChanged));

    /// <summary>
    /// Holds the delegate that was added, so it can be removed from the same element later.
    /// </summary>
    private static readonly DependencyProperty EventHandlerProperty =
        DependencyProperty.RegisterAttached("EventHandler", typeof(Delegate),
        typeof(EventToCommandHelper), new PropertyMetadata(null));

    /// <summary>
    /// Handles changes to the Command property.
    /// </summary>
    private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        AttachEvent(d);
    }

    /// <summary>
    /// Handles changes to the EventName property.
    /// </summary>
    private static void OnEventNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        AttachEvent(d);
    }

    /// <summary>
    /// Attaches an event to the specified command.
    /// </summary>
    private static void AttachEvent(DependencyObject d)
    {
        if (d is not UIElement uiElement)
        {
            return;
        }

        var eventName = GetEventName(uiElement);
        if (string.IsNullOrEmpty(eventName))
        {
            return;
        }

        // Removes any earlier handler first so changing Command doesn't add a second subscription.
        // This uses the current EventName, so a handler for a previous name stays attached.
        DetachEvent(uiElement);

        // An unknown event name throws instead of being ignored, so a XAML typo fails when the
        // property is set.
        var eventInfo = uiElement.GetType().GetEvent(eventName)
                        ?? throw new ArgumentException($"Event '{eventName}' was not found on {uiElement.GetType().Name}");

        var methodInfo = typeof(EventToCommandHelper).GetMethod("OnEventRaised",
                             BindingFlags.Static | BindingFlags.NonPublic)
                         ?? throw new InvalidOperationException("The method 'OnEventRaised' was not found.");

        // Binding to a handler typed (object, EventArgs) works for any event delegate whose
        // parameters are reference types deriving from these, through delegate contravariance.
        var handler = Delegate.CreateDelegate(eventInfo.EventHandlerType!, methodInfo);

        eventInfo.AddEventHandler(uiElement, handler);

        uiElement.SetValue(EventHandlerProperty, handler);

        if (uiElement is FrameworkElement fe)
        {
            // Unloaded removes the handler, and Loaded attaches it again.
            fe.Unloaded += OnElementUnloaded;
            fe.Loaded -= OnElementLoaded;
            fe.Loaded += OnElementLoaded;
        }
    }

    /// <summary>
    /// Detaches an event from the specified UI element.
    /// </summary>
    private static void DetachEvent(UIElement uiElement)
    {
        var eventName = GetEventName(uiElement);
        if (string.IsNullOrEmpty(eventName))
        {
            return;
        }

        var eventInfo = uiElement.GetType().GetEvent(eventName);
        if (eventInfo == null)
        {
            return;
        }

        var handler = (Delegate?)uiElement.GetValue(EventHandlerProperty);
        if (handler != null)
        {
            eventInfo.RemoveEventHandler(uiElement, handler);

            uiElement.SetValue(EventHandlerProperty, null);
        }

        if (uiElement is FrameworkElement fe)
        {
            fe.Unloaded -= OnElementUnloaded;
        }
    }

    private static void OnElementLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is UIElement uiElement && uiElement.GetValue(EventHandlerProperty) == null)
        {
            AttachEvent(uiElement);
        }
    }

    private static void OnElementUnloaded(object sender, RoutedEventArgs e)
    {
        if (sender is UIElement uiElement)
        {
            DetachEvent(uiElement);
        }
    }

    /// <summary>
    /// Executes the command when the event is raised.
    /// </summary>
    private static void OnEventRaised(object? sender, EventArgs e)
    {
        if (sender is not UIElement uiElement)
        {
            return;
        }

        var command = GetCommand(uiElement);
        var commandParameter = GetCommandParameter(uiElement);
        // Command and parameter are read at raise time, so later binding changes take effect
        // without re-attaching.
        var parameterToPass = GetPassEventArgs(uiElement) ? e : commandParameter;

        if (command != null && command.CanExecute(parameterToPass))
        {
            command.Execute(parameterToPass);
        }
    }

    /// <summary>
    /// Sets the command to be executed.
    /// </summary>
    public static void SetCommand(UIElement element, ICommand value)
    {
        element.SetValue(CommandProperty, value);
    }

    /// <summary>
    /// Gets the command to be executed.
    /// </summary>
    public static ICommand? GetCommand(UIElement element)
    {
        return (ICommand)element.GetValue(CommandProperty);
    }

    /// <summary>
    /// Sets the parameter to be passed to the command.
    /// </summary>
    public static void SetCommandParameter(UIElement element, object value)
    {
        element.SetValue(CommandParameterProperty, value);
    }

    /// <summary>
    /// Gets the parameter to be passed to the command.
    /// </summary>
    public static object GetCommandParameter(UIElement element)
    {
        return element.GetValue(CommandParameterProperty);
    }

    /// <summary>
    /// Sets the name of the event to attach.
    /// </summary>
    public static void SetEventName(UIElement element, string value)
    {
        element.SetValue(EventNameProperty, value);
    }

    /// <summary>
    /// Gets the name of the event to attach.
    /// </summary>
    public static string? GetEventName(UIElement element)
    {
        return (string?)element.GetValue(EventNameProperty);
    }

    /// <summary>
    /// Sets the value of PassEventArgsProperty.
    /// </summary>
    public static void SetPassEventArgs(UIElement element, bool value)
    {
        element.SetValue(PassEventArgsProperty, value);
    }

    /// <summary>
    /// Gets the value of PassEventArgsProperty.
    /// </summary>
    public static bool GetPassEventArgs(UIElement element)
    {
        return (bool)element.GetValue(PassEventArgsProperty);
    }
}
