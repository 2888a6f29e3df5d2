using ConfigModel = Zenvarel.Okapi.Configuration.SerializeModel;

namespace Zenvarel.Okapi.Viewer.ViewerInterface
{
    /// <summary>
    /// Interface for different viewes to implement
    /// </summary>
    public interface IViewer
    {
        /// <summary>
        /// Starts the viewer, to display the given machine.
        /// </summary>
        /// <returns>True, if viewer was started successfully, else false.</returns>
        bool Start();

        /// <summary>
        /// Event, to determine, when viewer finished.
        /// </summary>
        event System.EventHandler Finished;

        /// <summary>
        /// Determines whether the online state of this viewer has been toggled.
        /// </summary>
        /// <returns>True, if online state has been changed, else false</returns>
        bool HasChanged();

        /// <summary>
        /// Determines, whether viewer, which was started manually has already finished
        /// </summary>
        /// <returns>True, if viewer has finished, else false.</returns>
        bool IsViewerFinished();

        /// <summary>
        /// Gets or sets the Online state.
        /// </summary>
        /// <value>The Online state.</value>
        bool Online
        {
            get;
            // Changing this value is the toggle that HasChanged reports.
            set;
        }

        /// <summary>
        /// Gets or sets model to view.
        /// </summary>
        /// <value>Model to view.</value>
        ViewerModelInformation ModelToView
        {
            get;
            // This model identifies the machine that Start displays, so it needs to be set before
            // Start is called.
            set;
        }
    }
}
