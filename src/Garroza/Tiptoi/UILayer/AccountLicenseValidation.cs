/*
 * Holds the outcome of three account checks: login, whether licenses are up to date, and
 * ownership. Each is an Optional that stays empty until its check reports. IsSuccessful combines
 * the three, so a check that has not reported counts as a failure.
 */
using System;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.UILayer
{ 
    [Serializable]
    public class AccountLicenseValidation
    {
        /// <summary>
        /// Every result starts empty, so IsSuccessful is false until all three are set.
        /// </summary>
        public AccountLicenseValidation()
        {
            LoggedInResult = Optional<bool>.Empty();
            LicensesUpToDateResult = Optional<bool>.Empty();
            OwnershipCheckResult = Optional<OwnershipCheckSummary>.Empty();
        }

        /// <summary>
        /// Builds a new instance that holds the same three result values as origin. Origin must not
        /// be null, because its properties are read directly.
        /// </summary>
        public static AccountLicenseValidation CreateCopyFrom(AccountLicenseValidation origin)
        {
            return new AccountLicenseValidation()
            {
                LoggedInResult = origin.LoggedInResult, 
                LicensesUpToDateResult = origin.LicensesUpToDateResult, 
                OwnershipCheckResult = origin.OwnershipCheckResult,
            };
        }

        public bool IsSuccessful
        {
            get {   
                // Short-circuit && reads each Get() only after its IsPresent check. For example,
                // logged in true, licenses true and ownership empty gives false.
                return LoggedInResult.IsPresent && LoggedInResult.Get()
                       && LicensesUpToDateResult.IsPresent && LicensesUpToDateResult.Get()
                       && OwnershipCheckResult.IsPresent && OwnershipCheckResult.Get().IsRegisteredToCurrentUser;
            }
        }
        
        public Optional<bool> LoggedInResult { get; set; }
        public Optional<bool> LicensesUpToDateResult { get; set; }
        public Optional<OwnershipCheckSummary> OwnershipCheckResult { get; set; }

    }
}
