/*
 * Lookup that returns the activity periods belonging to a given form.
 */
using System.Collections.Generic;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.DAL {
	public interface IActivityPeriodDb
	{
		List<ActivityPeriodDTO> GetActivityPeriods(PU6DTO pu6);
	}
}
