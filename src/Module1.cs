using System;

namespace SDTSimple
{
	/// <summary>
	/// Data shared by the start and the results window: the counts, the ranges of d' and k, and
	/// the posterior of each on a grid of fg steps.
	/// </summary>
	public static class Module1
	{
		public static int hits, signalTrials, falseAlarms, noiseTrials;

		// d' runs from fl to fk, k from fj to fi.
		public static double fl, fk, fj, fi;

		public const int fg = 100;

		// Posterior of d' (fn) and of k (fm) at grid points 0..fg, each summing to 1.
		public static double[] fn = new double[fg + 1];
		public static double[] fm = new double[fg + 1];

		public static double kl(int i) {
			return fl + (fk - fl) * i / fg;
		}

		public static double km(int i) {
			return fj + (fi - fj) * i / fg;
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
