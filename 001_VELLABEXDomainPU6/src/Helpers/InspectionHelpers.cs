/*
 * Loads one payer's audits (inspections) for a PUP and year, then reconciles their PU6 forms. When
 * a later audit's period crosses an earlier one's, a form reported in both is kept only in the
 * later audit. Cancelled periods and contributions are then stripped, and forms and audits left
 * empty are dropped. CutInspectionDownToFullMonths separately trims an audit's end to a whole
 * month and cuts its forms' data to match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.Helpers
{
  public class InspectionHelpers
  {
    public static List<Inspection> GetInspectionsForPu6(PU6DTO pu6, IInspectionDB inspectionDb)
    {
        var inspections = inspectionDb.GetInspections(pu6.PayerId, pu6.PUPId, pu6.Year);
        var combiner = new CrossedInspectionsCombiner();
        combiner.Combine(inspections);
        // Combine has already changed the inspections in place, so this drops audits whose forms
        // were all taken over or all cancelled.
        inspections = inspections.Where(a => a.PU6Forms.Count > 0).ToList();
        return inspections;
    }

    public static PU6DTO GetFormFromInspection(PU6DTO pu6, Inspection insp)
    {
        // Throws if any key is null, so a null key never matches a null key; otherwise returns the
        // first form with an equal key, or null.
        if (pu6.PU6Key == null || insp.PU6Forms.Any(f => f.PU6Key == null)) throw new Exception("empty pu6key!");
        return insp.PU6Forms.FirstOrDefault(f => f.PU6Key == pu6.PU6Key);
    }

    private class CrossedInspectionsCombiner
    {
      public void Combine(List<Inspection> inspections)
      {
        var combinedInspections = new List<Inspection>();
        foreach (var insp in inspections)
        {
          // An inspection already handled as the later side of a crossing is not processed again.
          if (combinedInspections.Count(a => a.InspectionId == insp.InspectionId) > 0) continue;
          // Only crossing audits with a strictly earlier act date are trimmed, so an inspection
          // never trims itself.
          var crossedInspections = inspections.Where(a => a.Period.IsCross(insp.Period) && a.ActDate < insp.ActDate).ToList();
          foreach (var ci in crossedInspections)
          {
            foreach (var f in insp.PU6Forms)
            {
              // ToList snapshots the matches before Remove changes ci.PU6Forms.
              foreach (var sameForm in ci.PU6Forms.Where(a => a.GeneratePU6Key() == f.GeneratePU6Key()).ToList())
              {
                var form = ci.PU6Forms.First(a => a.GeneratePU6Key() == sameForm.GeneratePU6Key());
                ci.PU6Forms.Remove(form);
              }
            }
          }
          combinedInspections.Add(insp);
        }
        foreach (var insp in inspections)
          insp.PU6Forms = FilterCanceled(insp.PU6Forms);
      }
    }

    public static List<PU6DTO> FilterCanceled(List<PU6DTO> forms)
    {
      foreach (var pu6 in forms)
      {
        pu6.ActivityPeriods = pu6.ActivityPeriods.Where(a => !a.isCanceledInInsp).ToList();
        pu6.Contributions = pu6.Contributions.Where(a => !a.isCanceledInInsp).ToList();
        pu6.ActivityPeriodCount = pu6.ActivityPeriods.Count;
        pu6.ContributionCount = pu6.Contributions.Count;
      }
      // A form with no remaining activity period is dropped even if contributions remain.
      return forms.Where(a => a.ActivityPeriods.Count > 0).ToList();
    }

    /// <summary>
    /// Обрезка инспекции по месяцам. Если проверка закончилась не полным месяцем, то этот месяц полностью отбрасывается
    /// </summary>
    public static void CutInspectionDownToFullMonths(Inspection inspection)
    {
      var days = inspection.PeriodTo.Day;
      // Example: PeriodTo 15 March 2014 is not day 31, so it becomes 1 March minus one day, 28
      // February 2014.
      if(days != DateTime.DaysInMonth(inspection.PeriodTo.Year, inspection.PeriodTo.Month))
      {
        var newInspDateTo = new DateTime(inspection.PeriodTo.Year, inspection.PeriodTo.Month, 1).AddDays(-1);
        inspection.PeriodTo = newInspDateTo;
        //важно отбросить мусор
        foreach (var form in inspection.PU6Forms)
        {
          form.ActivityPeriods = form.ActivityPeriods.Where(p => p.DateFrom <= inspection.PeriodTo).ToList();
          foreach (var period in form.ActivityPeriods)
          {
            if (period.DateFrom <= newInspDateTo && period.DateTo > newInspDateTo)
              period.DateTo = newInspDateTo;
          }
          // Year*12+Month orders months as one number: March 2014 gives 24171, which is above
          // February's 24170, so it is dropped.
          form.Contributions = form.Contributions.Where(c => c.Year*12 + c.Month <= newInspDateTo.Year*12 + newInspDateTo.Month).ToList();
        }
      }
      // The start moves back to the 1st of its month; forms are not touched for this.
      if (inspection.PeriodFrom.Day != 1)
          inspection.PeriodFrom = new DateTime(inspection.PeriodFrom.Year, inspection.PeriodFrom.Month, 1);
    }
  }
}
