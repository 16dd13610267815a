/*
 * Locates a PU6 error by pack id, form id, property name and index, each of which may be absent.
 */
using System;

namespace VELLABEX.Domain.PU6.BLL
{
    public class PU6Error
    {
        public int? PackId { get; set; }
        public int? PU6Id { get; set; }
        public string PropertyName { get; set; }
        public int? Index { get; set; }
    }
}
