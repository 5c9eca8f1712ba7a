/*
 * JSON body holding a locale and a flag for receiving the newsletter.
 */
using System;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    [Serializable]
    public class NewsletterRegistration : JsonSerializable<NewsletterRegistration>
    {
        public string locale;
        public bool receive;
    }
}
