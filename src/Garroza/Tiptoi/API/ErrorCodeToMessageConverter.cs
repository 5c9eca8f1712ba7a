/*
 * Maps numeric error codes to fixed English messages.
 */
namespace Garroza.Tiptoi.API
{
    public class ErrorCodeToMessageConverter
    {
        /// <summary>
        /// The codes follow a pattern: the leading digits pick the subject (1 user, 2 pen, 3
        /// license) and the last three echo an HTTP status. For example, 1409 means the user
        /// already exists (409 Conflict), and 2404 means the pen was not found (404).
        /// </summary>
        public static string GetError(int errorId)
        {
            switch (errorId)
            {
                case 1409:
                    return "The user you tried to create already exists.";
                case 1404:
                    return "The user you specified does not exist.";
                case 2409:
                    return "The pen you tried to register already exists.";
                case 2404:
                    return "The pen you specified does not exist.";
                case 3404:
                    return "The AudioContentLicense you specified does not exist.";
                case 3409:
                    return "You tried to set the pen serial of an AudioContentLicense to a serial number of a pen that does not exist.";
                case 4409:
                    return "The response to the captcha challenge is wrong.";
                case 5404:
                    return "The locale you provided is not supported.";
                case 9500:
                    return "Some internal server error ocured.";
                case 9401:
                    return "You did not provide proper UserToken in your request.";
                case 9403:
                    return "You provided UserToken but you credentials are not valid to access the specified resource.";
                case 9999:
                    return "An unknown error ocured.";
            }

            // An unknown code throws nothing and yields a text instead; for example, 7000 returns
            // "Error 7000 not found".
            return $"Error {errorId} not found";
        }
    }
}
