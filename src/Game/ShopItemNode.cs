/*
 * Models the shop's unlock tree parsed from XML: each node holds an id, a lock state, a
 * notify-on-load flag and a map of child nodes keyed by id, built recursively through the
 * constructors. State moves from LOCKED to UNLOCKED to PURCHASED. Unlock expects the parent to be
 * bought, and Purchase expects the node to be unlocked and then unlocks each direct child.
 * ShopItemState is a class with three shared instances, so states are compared by reference.
 */
using System;
using System.Collections.Generic;
using Velrivex.Xml;

namespace Game {

	public class ShopItemNode {
		private const string ITEM_TAG = "Item";
		private const string STATE = "state";
		private const string NOTIFY_ON_LOAD = "notifyOnLoad";

		private readonly ShopItemNode parent;
		private readonly string id;
		private readonly bool notifyOnLoad;

		private Dictionary<string, ShopItemNode> childrenMap;
		private ShopItemState state;

		public ShopItemNode(AgXmlNode itemNode) {
			this.id = itemNode.GetAttribute("id");

			// A missing state attribute means LOCKED, and a missing notifyOnLoad means true.
			this.state = ShopItemState.LOCKED;
			if(itemNode.HasAttribute(STATE)) {
				this.state = ShopItemState.Convert(itemNode.GetAttribute(STATE));
			}

			if(itemNode.HasAttribute(NOTIFY_ON_LOAD)) {
				this.notifyOnLoad = itemNode.GetAttributeAsBool(NOTIFY_ON_LOAD);
			} else {
				this.notifyOnLoad = true;
			}

			int numChildren = itemNode.Children.Count;
			if(numChildren > 0) {
				this.ParseChildren(itemNode);
			}
		}

		//We want parent to be an immutable data
		public ShopItemNode(AgXmlNode itemNode, ShopItemNode parent) : this(itemNode) {
			// Assigned after this(itemNode) has already built the subtree; by the time the
			// parent's AddChild checks this field, construction has finished and it is set.
			this.parent = parent;
		}

		//Recursive call to populate all children
		//Doesn't mutate itemNode
		private void ParseChildren(AgXmlNode itemNode) {
			childrenMap = new Dictionary<string, ShopItemNode>();
			int numNodes = itemNode.Children.Count;
			for(int i = 0; i < numNodes; i++) {
				AgXmlNode child = itemNode.Children[i];
				if(ITEM_TAG.Equals(child.TagName)) {
					ShopItemNode childItemNode = new ShopItemNode(child, this);
					// Sibling ids must be unique; ShopItemTree additionally requires uniqueness
					// across the whole tree.
					Assertion.Assert(!childrenMap.ContainsKey(childItemNode.Id));
					AddChild(childItemNode);
				}
			}
		}

		private void AddChild(ShopItemNode childItemNode) {
			Assertion.Assert(childItemNode.parent == this);
			childrenMap[childItemNode.Id] = childItemNode;
		}

		private bool HasParent() {
			return (parent != null);
		}

		public void Unlock() {
			if(HasParent()) {
				// A child can be unlocked only after its parent is purchased; root nodes can be
				// unlocked at any time.
				Assertion.Assert(parent.IsBought());
			}
			this.state = ShopItemState.UNLOCKED;
		}

		public bool IsLocked() {
			return this.state == ShopItemState.LOCKED;
		}

		public bool IsUnlocked() {
			return this.state == ShopItemState.UNLOCKED;
		}
		
		public void Purchase() {
			// Purchasing an already-purchased node skips the state check but still unlocks the
			// children again.
			if(this.state != ShopItemState.PURCHASED) {
				Assertion.Assert(IsUnlocked());
				this.state = ShopItemState.PURCHASED;
			}
			
			if(HasChildren()) {
				foreach(var entry in childrenMap) {
					entry.Value.Unlock();
				}
			}
		}

		/// <summary>
		/// Any child element, even a non-Item one, creates the map, so this can be true while the
		/// map is empty.
		/// </summary>
		public bool HasChildren() {
			return (childrenMap != null);
		}

		public bool IsBought() {
			return this.state == ShopItemState.PURCHASED;
		}

		/// <summary>
		/// Only direct children are searched, not deeper descendants.
		/// </summary>
		public ShopItemNode GetChild(string itemId) {
			Assertion.Assert(childrenMap.ContainsKey(itemId));
			return childrenMap[itemId];
		}

		public string Id {
			get {
				return id;
			}
		}

		public IEnumerable<ShopItemNode> Children {
			get {
				return childrenMap.Values;
			}
		}

		public ShopItemState State {
			get {
				return state;
			}
		}

		public ShopItemNode Parent {
			get {
				return parent;
			}
		}

		public bool IsNotifyOnLoad {
			get {
				return notifyOnLoad;
			}
		}
	}

	public class ShopItemState {
		
		private readonly string text;

		public static readonly ShopItemState LOCKED = new ShopItemState("LOCKED");
		public static readonly ShopItemState UNLOCKED = new ShopItemState("UNLOCKED");
		public static readonly ShopItemState PURCHASED = new ShopItemState("PURCHASED");

		private ShopItemState(string text) {
			this.text = text;
		}

		public string Text {
			get {
				return text;
			}
		}

		/// <summary>
		/// Matching is exact and case-sensitive against the three texts; unknown text asserts and
		/// returns null.
		/// </summary>
		public static ShopItemState Convert(string text) {
			if(LOCKED.Text.Equals(text)) {
				return LOCKED;
			}

			if(UNLOCKED.Text.Equals(text)) {
				return UNLOCKED;
			}

			if(PURCHASED.Text.Equals(text)) {
				return PURCHASED;
			}

			Assertion.Assert(false, "Can't resolve specified text to a ShopItemState value");
			return null;
		}

	}

}
