using System.Collections.Generic;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.UILayer
{
    /// <summary>
    /// Provides access to services and data objects across the whole application.
    /// <para/>
    /// Use for cross cutting functionality only, not for direct communication between the different application layers.
    /// <example>
    /// Common services like the events, logger or the history, that  are needed in many controllers or many UnityEngine.MonoBehaviours.
    /// </example>
    /// </summary>
    public static class TiptoiServices
    {
        public static ManagerController ManagerController { get; set; }
        public static PenController PenController { get; set; }
        public static UserController UserController { get; set; }

        public static Optional<Pen> CurrentPen {
            get { return PenController.CurrentPen; }
        }

        public static Optional<User> CurrentUser {
            get { return UserController.CurrentUser; }
        }

        public static Optional<List<AudioContentLicense>> CurrentLicenses {
            get { return UserController.CurrentLicenses; }
        }
    }

}
