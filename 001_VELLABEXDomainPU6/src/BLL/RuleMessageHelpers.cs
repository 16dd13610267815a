/*
 * Reads a message code from the second underscore-separated part of a type name, so
 * RuleMessage_105008 gives 105008.
 */
using System;

namespace VELLABEX.Domain.PU6.BLL
{
    public class RuleMessageHelpers
    {
        public static int GetMessageCodeFromClassName(Type type)
        {
            return Convert.ToInt32(type.Name.Split(new[] { '_' })[1]);
        }
    }
}
