/*
 * Loads the certificate records, each with a date range, for one pupid value.
 */
using System;
using System.Collections.Generic;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.DAL {
	public interface IExpCertificateDb {
		List<ExpCertificateRecord> LoadExpCertificatesFor(Int64 pupid);
	}
}
