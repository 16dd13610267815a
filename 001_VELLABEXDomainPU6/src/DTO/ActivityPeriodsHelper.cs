/*
 * Finds overlapping activity periods. A pair conflicts when their inclusive date ranges intersect
 * and the pair is not one of the allowed combinations of special work codes.
 */
using System.Collections.Generic;

namespace VELLABEX.Domain.PU6.DTO
{
    public class ActivityPeriodsHelper
    {
        public static bool IsActivityPeriodsCrossing(List<ActivityPeriodDTO> list, out ActivityPeriodDTO outCrossPeriod1,out ActivityPeriodDTO outCrossPeriod2)
        {
            outCrossPeriod1 = null;
            outCrossPeriod2 = null;
            // Checks every ordered pair and returns the first conflict through the out parameters;
            // they stay null when false is returned, as for an empty list.
            foreach (var period1 in list)
            {
                foreach (var period2 in list)
                {
                    if (period1 != period2 && IsActivityPeriodsCrossing(period1, period2))
                    {
                        outCrossPeriod1 = period1;
                        outCrossPeriod2 = period2;
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool IsActivityPeriodsCrossing(ActivityPeriodDTO p1, ActivityPeriodDTO p2)
        {
            // Allowed overlaps: two МЕДРАБ or two ПЕДРАБ periods from different payers, and МЕДРАБ
            // with СП1 or СП2 in either order. For the same-code pairs p1.PU6.Payer must be set.
            if (!IsPeriodsCrossing(p1, p2)) return false;

            //для этих АЗ правило не действует
            if( (p1.ActivityTypeCode == ActivityTypeCodes.МЕДРАБ && p2.ActivityTypeCode == ActivityTypeCodes.МЕДРАБ && p1.PU6.Payer.PayerId != p2.PU6.Payer.PayerId) ||
                (p1.ActivityTypeCode == ActivityTypeCodes.СП1    && p2.ActivityTypeCode == ActivityTypeCodes.МЕДРАБ) || (p1.ActivityTypeCode == ActivityTypeCodes.МЕДРАБ && p2.ActivityTypeCode == ActivityTypeCodes.СП1) ||
                (p1.ActivityTypeCode == ActivityTypeCodes.СП2    && p2.ActivityTypeCode == ActivityTypeCodes.МЕДРАБ) || (p1.ActivityTypeCode == ActivityTypeCodes.МЕДРАБ && p2.ActivityTypeCode == ActivityTypeCodes.СП2) ||
                (p1.ActivityTypeCode == ActivityTypeCodes.ПЕДРАБ && p2.ActivityTypeCode == ActivityTypeCodes.ПЕДРАБ && p1.PU6.Payer.PayerId != p2.PU6.Payer.PayerId)
                )
                return false;

            return true;
        }

        /// <summary>
        /// Bounds are inclusive: 1–31 January and 31 January–28 February cross on 31 January. The
        /// third check catches p1 enclosing p2, which the first two miss.
        /// </summary>
        public static bool IsPeriodsCrossing(ActivityPeriodDTO p1, ActivityPeriodDTO p2)
        {
            //начала периода находятся между периодами
            if(p1.DateFrom >= p2.DateFrom && p1.DateFrom <= p2.DateTo)
                return true;
            
            //концы периодов находятся между периодами
            if(p1.DateTo >= p2.DateFrom && p1.DateTo <= p2.DateTo)
                return true;

            //п1 целиком покрывает п2
            if(p1.DateFrom <= p2.DateFrom && p1.DateTo >= p2.DateTo)
                return true;

            return false;
        }
    }
}
