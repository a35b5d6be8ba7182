namespace Ixnerix.Breezer.Services {
  using System;
  using System.Windows;

  /// <summary>
  /// Base for services: Initialized stays false until a subclass sets it, and the context is kept
  /// as passed, with no null check. Settings returns the one shared Default instance, so a change
  /// made through one service shows in all.
  /// </summary>
  public class ServiceBase : DependencyObject {
    /// <summary>
    /// Constructor initializes a new service.
    /// </summary>
    public ServiceBase(Context context) { this.context = context; }

    /// <summary>
    /// Indicates whether this service has been initialized.
    /// </summary>
    public Boolean Initialized { get { return this.initialized; } protected set { this.initialized = value; } }

    /// <summary>
    /// Provides access to the application environment.
    /// </summary>
    protected Context Context { get { return this.context; } }

    /// <summary>
    /// Provides access to the application settings.
    /// </summary>
    internal Properties.Settings Settings { get { return Ixnerix.Breezer.Properties.Settings.Default; } }

    /// <summary>
    /// The context object.
    /// </summary>
    private Context context;

    /// <summary>
    /// Indicates whether this service has been initialized.
    /// </summary>
    private Boolean initialized;
  }
}
