/*
 * Records which of three ownership outcomes happened during a pen ownership check, each as an
 * optional flag that stays empty until its step reports, and folds them into one yes/no answer.
 */
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.UILayer
{
	public class OwnershipCheckSummary
	{
        public OwnershipCheckSummary()
		{
			WasRegisteredToCurrentUser = Optional<bool>.Empty();
			UserDidRegister = Optional<bool>.Empty();
			UserTookOwnership = Optional<bool>.Empty();
		}

		/// <summary>
		/// Builds a separate summary object that holds the same three flag values, so the source
		/// summary can be dropped without affecting this one.
		/// </summary>
		public OwnershipCheckSummary(OwnershipCheckSummary summaryToCopy)
		{
			WasRegisteredToCurrentUser = summaryToCopy.WasRegisteredToCurrentUser;
			UserDidRegister = summaryToCopy.UserDidRegister;
			UserTookOwnership = summaryToCopy.UserTookOwnership;
		}


        public Optional<bool> WasRegisteredToCurrentUser { get; set; }
        public Optional<bool> UserDidRegister { get; set; }
        public Optional<bool> UserTookOwnership { get; set; }


		/// <summary>
		/// True when any flag is present and true. An empty flag counts as false, so a new summary
		/// gives false, while one with only UserTookOwnership set to true gives true.
		/// </summary>
		public bool IsRegisteredToCurrentUser
		{
        	get
			{
            	if (WasRegisteredToCurrentUser.IsPresent && WasRegisteredToCurrentUser.Get())
				{
					return true;
				}
            	if (UserDidRegister.IsPresent && UserDidRegister.Get())
				{
					return true;
				}
            	if (UserTookOwnership.IsPresent && UserTookOwnership.Get())
				{
					return true;
				}
    			return false;
			}
		}
	}
}
