/*
 * Holds the envelopes of two channels and the patterns found similar between them, and flags
 * noise. NoiseCheck pairs SimilarA and SimilarB by index, so both lists must already be filled in
 * matching order. When one side's type is Noise, the other side's pattern is marked if its
 * amplitude is lower and both its PhaseMin and PhaseMax differ by less than 10 degrees.
 */
using System.Collections.Generic;
using System;

namespace JalvaRel.PdExpert
{
	public class EnvelComparsionResult
	{

		public List<EnvelPattern> SimilarA { get; } = new List<EnvelPattern>();
		public List<EnvelPattern> SimilarB { get; } = new List<EnvelPattern>();

		public EnvelComparsionResult(Envel[] a, Envel[] b, int aChannel, int bChannel)
		{
			AChannel = aChannel;
			BChannel = bChannel;
			A = a;
			B = b;
			// An empty array leaves that side's type at the enum default.
			if (a.Length > 0) AType = a[0].Type;
			if (b.Length > 0) BType = b[0].Type;
		}

		public int AChannel { get; }
		public int BChannel { get; }
		public Envel[] A { get; }
		public Envel[] B { get; }
		public EnvelType AType { get; }
		public EnvelType BType { get; }

		public void NoiseCheck()
		{
			var phaDifLim = 10;//при такой разнице фаз считаем, что огибающие одного типа шумов 
			if (AType == EnvelType.Noise)
			{
				// Entries beyond the shorter list's length are never checked.
				for (var i = 0; i < Math.Min(SimilarA.Count, SimilarB.Count); i++)
				{
					var eqPhase = Math.Abs(SimilarA[i].PhaseMin - SimilarB[i].PhaseMin) < phaDifLim
					              && Math.Abs(SimilarA[i].PhaseMax - SimilarB[i].PhaseMax) < phaDifLim;

					if (SimilarB[i].Amp < SimilarA[i].Amp & eqPhase)
					{
						SimilarB[i].IsMarkedAsNoise = true;
					}
				}
			}

			if (BType == EnvelType.Noise)
			{
				for (var i = 0; i < Math.Min(SimilarA.Count, SimilarB.Count); i++)
				{
					var eqPhase = Math.Abs(SimilarA[i].PhaseMin - SimilarB[i].PhaseMin) < phaDifLim
					              && Math.Abs(SimilarA[i].PhaseMax - SimilarB[i].PhaseMax) < phaDifLim;

					if (SimilarA[i].Amp < SimilarB[i].Amp & eqPhase)
					{
						SimilarA[i].IsMarkedAsNoise = true;
					}
				}
			}
		}

	}
}
