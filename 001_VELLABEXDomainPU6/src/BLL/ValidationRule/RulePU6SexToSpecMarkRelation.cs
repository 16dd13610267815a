/*
 * Flags a form whose activity type is limited to one sex when the person's sex is different, and
 * adds a message with code 104022. Check clears Messages and skips rejection forms. It runs the
 * comparison only when the context location is SERVER. On a recontrol run, a form whose key is
 * listed among the 104022 exclusions for that pupid and year is skipped. Important has no setter
 * and is never assigned, so it stays false and a failure here never stops the remaining rules.
 */
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule {
	public class RulePU6SexToSpecMarkRelation : IRulePU6Base {
		private SeverityLevel _severityLevel;

		public List<RuleMessage> Messages { get; set; }
		public bool Important { get; }

		public RulePU6SexToSpecMarkRelation(SeverityLevel severityLevel)
		{
			_severityLevel = severityLevel;
		}

		public bool Check(IPU6ValidationContextBase context, PU6DTO pu6)
		{
			Messages = new List<RuleMessage>();

			if (pu6.PU6Type == PU6Type.Rejection)
				return Messages.Count == 0;

			if (context.ValidationLocation == ValidationLocation.SERVER) {
				CheckSexToSpecMarkRelation(context, pu6);
			}
			return Messages.Count == 0;
		}

		public void CheckSexToSpecMarkRelation(IPU6ValidationContextBase context, PU6DTO pu6)
		{
			if (context.IsCheckFromRecontrol) {
				// The ?. makes a null exclusion list count as no exclusions.
				var exceptionRecords = context.RecontrolExclusionsDb.LoadExclusionsFor(104022, pu6.PUPId, pu6.Year)?.Select(x => x.PU6Key).ToList();
				if (exceptionRecords != null && exceptionRecords.Contains(pu6.PU6Key))
					return;
			}

			if (pu6.Person != null) {
				var sex = pu6.Person.Sex;
				// A null Person, or an activity code other than these four, produces no message.
				// For example, ТРАКТОРМУЖ with a Female person is flagged.
				if ((pu6.ActivityTypeCode == "ТЕКСТИЛЬ" && sex != PersonSex.Female) ||
					(pu6.ActivityTypeCode == "ТРАКТОРЖЕН" && sex != PersonSex.Female) ||
					(pu6.ActivityTypeCode == "ОПЕРАТОР" && sex != PersonSex.Female) ||
					(pu6.ActivityTypeCode == "ТРАКТОРМУЖ" && sex != PersonSex.Male))
					Messages.Add(new RuleMessage(
						_severityLevel,
						ValidationMessages.VM_24_104022.Code,
						string.Format(
							ValidationMessages.VM_24_104022.Text,
							pu6.Year,
							pu6.Quarter),
						pu6,
						RuleMessageType.LS));
			}
		}
	}
}
