using System;

namespace SDTSimple
{
	/// <summary>
	/// Data shared by the start and the results window: the counts, the ranges of d' and k, and
	/// the posterior of each on a grid of gridSteps steps.
	/// </summary>
	public static class Module1
	{
		public static int hits, signalTrials, falseAlarms, noiseTrials;

		// d' runs from dMin to dMax, k from kMin to kMax.
		public static double dMin, dMax, kMin, kMax;

		public const int gridSteps = 100;

		// Posterior of d' and of k at grid points 0..gridSteps, each summing to 1.
		public static double[] dPosterior = new double[gridSteps + 1];
		public static double[] kPosterior = new double[gridSteps + 1];

		public static double dValue(int i) {
			return dMin + (dMax - dMin) * i / gridSteps;
		}

		public static double kValue(int i) {
			return kMin + (kMax - kMin) * i / gridSteps;
		}

		/// <summary>
		/// Standard normal distribution function, 0.5 * erfc(-x / sqrt 2). erfc is the Chebyshev
		/// fit of Numerical Recipes (erfcc), with relative error under 1.2e-7 everywhere, so
		/// the tails keep their precision for logs.
		/// </summary>
		public static double phi(double x) {
			double z, t, ans;
			x = -x / Math.Sqrt(2.0);
			z = Math.Abs(x);
			t = 1.0 / (1.0 + 0.5 * z);
			ans = t * Math.Exp(-z * z - 1.26551223 + t * (1.00002368 + t * (0.37409196 + t * (0.09678418 +
				t * (-0.18628806 + t * (0.27886807 + t * (-1.13520398 + t * (1.48851587 +
				t * (-0.82215223 + t * 0.17087277)))))))));
			if(x < 0.0)
				ans = 2.0 - ans;
			return 0.5 * ans;
		}
	}
}
