/*
 * Loads exclusion records for an error code and pupid, optionally narrowed to a year; the sex rule
 * uses the year overload to skip excluded forms.
 */
using System;
using System.Collections.Generic;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.DAL {
	public interface IRecontrolExclusionsDb {
		List<RecontrolExclusionRecord> LoadExclusionsFor(int errorCode, Int64 pupid);
		List<RecontrolExclusionRecord> LoadExclusionsFor(int errorCode, Int64 pupid, int year);
	}
}
