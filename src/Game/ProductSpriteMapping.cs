/*
 * A serializable pair of product id and sprite id, filled in the inspector and exposed read-only.
 */
using System;
using UnityEngine;

namespace Game {

    /**
* This class holds a mapping from product to sprite
*/
    [Serializable]
    public class ProductSpriteMapping {

        [SerializeField]
        private string productId;

        [SerializeField]
        private string spriteId;

        public string ProductId { get { return productId; } }
        public string SpriteId { get { return spriteId; } }
    }
}
