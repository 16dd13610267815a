/*
 * Holds a PU3 form cache keyed by string. The cache is created on the first read of PU3Cache and
 * the same instance is returned after that.
 */
using System.Collections.Generic;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.DTO.PU3Form;

namespace VELLABEX.Domain.PU6.DAL.Cache
{
    public class CacheDb
    {
        private Cache<string, List<PU3Form>> _pu3Cache;

        public Cache<string, List<PU3Form>> PU3Cache
        {
            get
            {
                return _pu3Cache ?? (_pu3Cache = new Cache<string, List<PU3Form>>());
            }
        }
    }
}
