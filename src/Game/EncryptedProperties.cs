/*
 * Keeps an ordered list of property keys. Add appends without checking for duplicates, and
 * Contains searches linearly. GetAt and Count let callers walk the keys in insertion order; an
 * index outside 0 to Count-1 throws ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game {
	public class EncryptedProperties : IEncryptedProperties {
		private readonly List<string> propertyList;


		
		public EncryptedProperties() {
			propertyList = new List<string>();
		}

		public void Add(string propertyKey) {
			propertyList.Add(propertyKey);
		}

		public bool Contains(string propertyKey) {
			return propertyList.Contains(propertyKey);
		}

		public string GetAt(int index) { 
			return propertyList[index];
		}

		public int Count {
			get { 
				return propertyList.Count;
			}
		}



	}
}
