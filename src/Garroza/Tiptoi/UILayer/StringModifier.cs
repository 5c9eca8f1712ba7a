/*
 * A template for keyword-based text rewriting: subclasses supply an ordered list of
 * KeywordsReplacer objects, and Apply runs the input through each in turn. The list is built on
 * the first Apply and reused afterwards. Null or empty input is returned unchanged.
 */
using System;
using System.Collections.Generic;

namespace Garroza.Tiptoi.UILayer
{
    public abstract class StringModifier
    {
        #region custom fields
        private List<KeywordsReplacer> _replacers;
        #endregion
        
        #region reloading hook
        protected abstract List<KeywordsReplacer> GetReplacers();
        #endregion
        
        #region String Application
        public string Apply(string input)
        {
            // Returns early so that a null string never reaches Regex.Replace.
            if (String.IsNullOrEmpty(input))
            {
                return input;
            }
            foreach (var replacer in Replacers)
            {
                input = replacer.Apply(input);
            }
            return input;
        }
        #endregion

        #region custom properties
        private List<KeywordsReplacer> Replacers
        {
            get
            {
                // Setting the field to null makes the next access call GetReplacers again.
                if (_replacers == null)
                {
                    _replacers = GetReplacers();
                }

                return _replacers;
            }
            set
            {
                _replacers = value;
            }
        }
        #endregion
    }
}
