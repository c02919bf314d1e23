using System;

namespace DrasaVia
{
    public static class Exetension
    {
        /// <summary>
        /// Parsing follows the current culture; null, empty or unparsable text returns
        /// DateTime.MinValue.
        /// </summary>
        public static DateTime ToDateTime(this String str)
        {
            DateTime datetime = DateTime.MinValue;
            if (!DateTime.TryParse(str, out datetime))
            {
                datetime = DateTime.MinValue;
            }
            return datetime; 
        }
    }
}
