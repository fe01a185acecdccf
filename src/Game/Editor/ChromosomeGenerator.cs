/*
 * Builds random chromosomes with two genes per spawn entry, each byte taken from Random.value
 * times 14, so values run 0 to 13 and reach 14 only when Random.value is exactly 1.
 */
using UnityEngine;

namespace Game.Editor {
	public class ChromosomeGenerator {
		private const int MAX_GENE_VALUE = 14; // byte max value: 255
		private int spawnDataCount;

		public ChromosomeGenerator(int spawnDataCount) {
			this.spawnDataCount = spawnDataCount;
		}

		public Chromosome Generate() {
			Chromosome newChromosome = new Chromosome();

			for (int i = 0; i < GeneCount; i++) {
				byte val = (byte)(Random.value * MAX_GENE_VALUE);
				Gene gene = new Gene(val);
				newChromosome.Add(gene);
			}
			
			return newChromosome;
		}

		public int GeneCount { // Twice the amount of spawn data
			get {
				return spawnDataCount * 2;
			}
		}
	}
}
