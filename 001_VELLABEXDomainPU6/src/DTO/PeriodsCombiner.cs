/*
 * Merges a sequence of periods by trying each pair in turn and dropping the second period whenever
 * Period.Combine reports success for the pair.
 */
using System.Collections.Generic;

namespace VELLABEX.Domain.PU6.DTO
{
    /// <summary>
    /// Вспомогательный класс, который может объединять списки периодов (Period)
    /// </summary>
    public class PeriodsCombiner
    {
        /// <summary>
        /// Объединяет список периодов (идентичные удаляет, граничных объединяет)
        /// </summary>
        /// <param name="periods">исходный список</param>
        /// <returns>объединенный список</returns>
        public static List<Period> Combine(IEnumerable<Period> periods)
        {
            // Null input gives an empty list instead of an exception.
            if (periods == null)
            {
                return new List<Period>();
            }

            int i, j;

            // Works on a new list, so the caller's sequence keeps its own count and order.
            List<Period> newPeriods = new List<Period>(periods);

            for (i = 0; i < newPeriods.Count; i++)
            {
                j = 0;
                while (j < newPeriods.Count)
                {
                    if (i != j)
                    {
                        if (newPeriods[i].Combine(newPeriods[j]))
                        {
                            newPeriods.Remove(newPeriods[j]);
                            // Removing an entry before i moves i's element down one place, so i is
                            // lowered to keep pointing at it. j is left as it is, because the next
                            // candidate now sits at j. Example: [A, B, C] with i=2 combining A
                            // leaves [B, C] with i=1 and j=0. When the removed entry came after i,
                            // scanning starts again from 0, since period i has just changed.
                            if (i > j)
                            {
                                i--;
                            }
                            else
                            {
                                j = 0;
                            }
                        }
                        else
                        {
                            j++;
                        }
                    }
                    else
                    {
                        j++;
                    }
                }
            }

            return newPeriods;
        }
    }
}
