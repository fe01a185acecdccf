/*
 * Runs a genetic search over a fixed-size pool: the constructor fills it with generated
 * chromosomes, scores each with the decoder and lays out roulette intervals. Each
 * GenerateNextGeneration call mates roulette-picked parents in pairs, each mating giving two
 * mutated, rescored children, then swaps in the new pool and rebuilds the intervals. Any child the
 * decoder marks fittest is remembered and reported by GetFittestAsString.
 */
using UnityEngine;

using System.Collections.Generic;

namespace Game.Editor {
	public class Evolution {
		private const float CROSS_OVER_RATE = 0.7f;

		private ChromosomeGenerator generator;
		private ChromosomeDecoder decoder;

		private List<Chromosome> chromosomePool;
		private List<Chromosome> nextChromosomePool;

		private Chromosome fittestChromosome;

		public Evolution(ChromosomeGenerator generator, ChromosomeDecoder decoder, int numChromosomes) {
			this.generator = generator;
			this.decoder = decoder;

			chromosomePool = new List<Chromosome>();
			nextChromosomePool = new List<Chromosome>();
			fittestChromosome = null;

			for (int i = 0; i < numChromosomes; i++) {
				chromosomePool.Add(generator.Generate());
			}

			foreach (Chromosome chromosome in chromosomePool) {
				Evaluate(chromosome);
			}

			UpdateRouletteIntervals();
		}

		/// <summary>
		/// Gives each chromosome the slice from the running total to the running total plus
		/// score/total; e.g. scores 1 and 3 give 0 to 0.25 and 0.25 to 1. Needs a non-empty pool.
		/// </summary>
		private void UpdateRouletteIntervals() {
			float totalScore = ComputeTotalFitnessScore();

			float cumulativeFitnessScore = 0.0f;
			foreach (Chromosome chromosome in chromosomePool) {
				float rouletteScore = chromosome.GetFitnessScore()/totalScore;
				chromosome.SetRoulette(cumulativeFitnessScore, 
				                       cumulativeFitnessScore+rouletteScore);
				cumulativeFitnessScore += rouletteScore;
			}

			// Ensure approximate equality won't affect range
			Chromosome lastChromosome = chromosomePool[chromosomePool.Count-1];
			lastChromosome.SetRoulette(lastChromosome.RouletteFrom, 1.1f);
		}

		private float ComputeTotalFitnessScore() {
			float totalScore = 0.0f;
			foreach (Chromosome chromosome in chromosomePool) {
				totalScore += chromosome.GetFitnessScore();
			}
			return totalScore;
		}

		public void GenerateNextGeneration() {
			nextChromosomePool = new List<Chromosome>();

			// Each mating adds two children, so half the pool size in matings refills it: a pool
			// of 20 takes 10 matings, while an odd size such as 21 yields 20 children and fails
			// the assertion.
			for (int matingCount = chromosomePool.Count >> 1, i = 0; i < matingCount; i++) {
				Mate();
			}

			Assertion.Assert(chromosomePool.Count == nextChromosomePool.Count, "Size of next pool must be equal");

			chromosomePool = nextChromosomePool;
			UpdateRouletteIntervals();
		}

		private static bool TolerantLesserThanOrEquals(float a, float b) {
			return (a < b || Mathf.Approximately(a, b));
		}

		private void Mate() {
			Chromosome parent = SelectChromosome(null);
			Chromosome c1 = new Chromosome(parent);
			Assertion.AssertNotNull(c1, "c1");
		
			// The pool holds the parent, not its copy, so the parent is the one to leave out.
			Chromosome c2 = new Chromosome(SelectChromosome(parent));
			Assertion.AssertNotNull(c2, "c2");

			if (TolerantLesserThanOrEquals(Random.value, CROSS_OVER_RATE)) {
				// The cut point is drawn from 0 up to four times the gene count.
				int crossOverPoint = (int)(Random.value*generator.GeneCount*4.0f);
				c1.Crossover(c2, crossOverPoint);
			}

			c1.Mutate();
			Evaluate(c1);
			nextChromosomePool.Add(c1);

			c2.Mutate();
			Evaluate(c2);
			nextChromosomePool.Add(c2);
		}

		/// <summary>
		/// The latest chromosome marked fittest replaces any earlier one.
		/// </summary>
		private void Evaluate(Chromosome chromosome) {
			decoder.Evaluate(chromosome);

			if (chromosome.Fittest) {
				fittestChromosome = chromosome;
			}
		}

		/// <summary>
		/// Spins once and returns the chromosome whose interval holds the value, spinning again
		/// when it lands on the excluded one; returns null if no interval matches.
		/// </summary>
		private Chromosome SelectChromosome(Chromosome exceptChromosome) {
			float rouletteValue = Random.value;
			int numChromosomes = chromosomePool.Count;

			for (int i = 0; i < numChromosomes; i++) {
				Chromosome chromosome = chromosomePool[i];
				if (chromosome.IsWithinRoulette(rouletteValue)) {
					if (exceptChromosome == chromosome) {
						return SelectChromosome(exceptChromosome);
					} else {
						return chromosome;
					}
				}
			}

			return null;
		}

		public Chromosome FittestChromosome {
			get {
				return fittestChromosome;
			}
		}

		public bool HasFittest {
			get {
				return fittestChromosome != null;
			}
		}

		public string GetFittestAsString() {
			if (HasFittest) {
				return decoder.EvaluateAsString(FittestChromosome);
			}

			// Without a fittest chromosome, the highest score in the current pool is shown; ties
			// keep the earliest.
			float bestScore = 0.0f;
			Chromosome bestChromosome = null;

			foreach (Chromosome chromosome in chromosomePool) {
				if (chromosome.GetFitnessScore() > bestScore) {
					bestScore = chromosome.GetFitnessScore();
					bestChromosome = chromosome;
				}
			}

			return decoder.EvaluateAsString(bestChromosome);
		}
	}
}
