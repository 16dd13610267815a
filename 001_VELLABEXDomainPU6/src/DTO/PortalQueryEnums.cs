/*
 * Byte-backed portal query kinds and integer query statuses.
 */
using System;

namespace VELLABEX.Domain.PU6.DTO
{
    public enum PortalQueryTypeEnum : byte
    { 
        VELLABEXReportByVELLABEX=1,
        VELLABEXReportByPortal=2,
        PU6ByVELLABEX=3,
        PU6ByPortal=4
    }

    /// <summary>
    /// Values jump from 2 to 5; 3 and 4 are unnamed.
    /// </summary>
    public enum PortalQueryStatusEnum : int
    { 
        InQueue=0,
        Processing=1,
        Exception=2,
        Ok = 5,
        Error = 6
    }
}
