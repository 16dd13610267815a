/*
 * Caches period lists per person and payer. Insurance numbers are first mapped to an npu04001
 * value through AddToEnsuranceNPU04001Map. Add and Get then translate the number through that map
 * and key the cache by npu04001 and payer id together, so an unmapped number is neither stored nor
 * found.
 */
using System.Collections.Generic;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.DAL.Cache
{
    public class PU2Cache
    {
        /// <summary>
        /// The first mapping wins; a later call with the same insurance number and another npu04001
        /// is ignored.
        /// </summary>
        private readonly Dictionary<string, long> _ensuranceNumNpu04001Map;

        private Cache<string, List<Period>> _cache; 

        public PU2Cache()
        {
            _ensuranceNumNpu04001Map = new Dictionary<string, long>();
            _cache = new Cache<string, List<Period>>(50000);
        }

        public void AddToEnsuranceNPU04001Map(string ensuranceNum, long npu04001)
        {
            if (!_ensuranceNumNpu04001Map.ContainsKey(ensuranceNum))
            {
                _ensuranceNumNpu04001Map.Add(ensuranceNum, npu04001);
            }
        }

        public void Add(string ensuranceNum, int payerId, List<Period> periods)
        {
            if (!_ensuranceNumNpu04001Map.ContainsKey(ensuranceNum))
            {
                return;
            }

            var npu04001 = _ensuranceNumNpu04001Map[ensuranceNum];

            // An empty period list still creates an empty entry. Get then returns an empty list
            // for a person cached with no periods, and null only when nothing was cached.
            if (periods.Count > 0)
            {
                foreach (var period in periods)
                {
                    Add(npu04001, payerId, period);
                }
            }
            else
            {
                Add(npu04001, payerId, null);
            }
        }

        public void Add(long npu04001, int payerId, Period period)
        {
            string key = GetCacheKey(npu04001, payerId);
            // Repeated adds for one key append to the existing list without a duplicate check.
            if (!_cache.ContainsKey(key))
            {
                _cache.Add(key, new List<Period>());
            }
            if (period != null)
            {
                _cache[key].Add(period);
            }
        }

        public List<Period> Get(string ensuranceNum, int payerId)
        {
            string key = GetKeyForPU2Cache(ensuranceNum, payerId);
            if (_cache.ContainsKey(key))
            {
                return _cache[key];
            }
            return null;
        }

        private string GetKeyForPU2Cache(string ensuranceNum, int payerId)
        {
            if (!_ensuranceNumNpu04001Map.ContainsKey(ensuranceNum))
            {
                // This empty key never matches a stored one, because every stored key contains
                // "_", so Get returns null.
                return string.Empty;
            }
            
            var npu04001 = _ensuranceNumNpu04001Map[ensuranceNum];
            return GetCacheKey(npu04001, payerId);
        }

        private string GetCacheKey(long npu04001, int payerId)
        {
            // For example, npu04001 123 with payer 45 gives "123_45".
            return npu04001 + "_" + payerId;
        }

        public int Count()
        {
            return _cache.Count();
        }
    }
}
