/*
 * Exception for a person not found, optionally carrying the PU6 form in PU6. A helper pulls the
 * insurance number out of a database error text.
 */
using System;
using System.Text.RegularExpressions;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL
{
    public class PersonMissingException : Exception
    {
        public readonly PU6DTO PU6;

        public static string GetEnsuranceNumFromORAException(string message)
        {
            // Takes the value between quotes after inEnsuranceNum=; the greedy leading .* makes
            // the last such occurrence win. Text containing inEnsuranceNum="X" gives X. Without a
            // match the whole message is returned.
            var pattern = @".*inEnsuranceNum=""([^""]*)""";
            var regex = new Regex(pattern);
            string ensuranceNum = "";
            var result = regex.Match(message);
            if (result.Success)
            {
                ensuranceNum = result.Groups[1].Value;
            }
            else
            {
                ensuranceNum = message;
            }
            return ensuranceNum;
        }

        public PersonMissingException() { }

        public PersonMissingException(string message)
            : base(message) { }

        public PersonMissingException(string message, PU6DTO pu6)
            : base(message)
        {
            PU6 = pu6;
        }
    }
}
