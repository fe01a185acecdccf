/*
 * Recycles status effect instances of one type. Request hands out a parked instance, or creates a
 * new one when none is parked, and tracks it as active. Update moves each active instance that
 * reports finished back into the parked list for reuse. The pool never advances effects itself, so
 * something else must drive each effect until IsFinished turns true.
 */
using Common.Utils;

namespace Game.StatusEffect {
  public class UnitStatusEffectPool<T> where T : UnitStatusEffect, new() {
    private readonly SimpleList<T> inactiveList;
    private readonly SimpleList<T> activeList;
    /// <summary>
    /// Scratch list kept across Update calls: finished items are collected here first and removed
    /// from activeList only after the scan, so activeList is not changed while it is being indexed.
    /// </summary>
    private readonly SimpleList<T> removeList = new SimpleList<T>();
    
    public UnitStatusEffectPool() {
      inactiveList = new SimpleList<T>();
      activeList   = new SimpleList<T>();
    }
    
    public T Request() {
      T item = GetInactiveInstance();
      activeList.Add(item);
      
      return item;
    }

    private T GetInactiveInstance() {
      if(inactiveList.IsEmpty()) {
        return new T();
      }
      
      T item = inactiveList[inactiveList.Count - 1];
      Assertion.Assert(item.IsFinished(),
                       "Inactive instance should be finished.");
      
      inactiveList.RemoveAt(inactiveList.Count - 1);
      return item;
    }
    
    public void Update() {
      int count = activeList.Count;
      
      for(int i = 0; i < count; i++) {
        T item = activeList[i];
        
        if(item.IsFinished()) {
          removeList.Add(item);
          inactiveList.Add(item);
        }
      }
      
      removeList.TraverseItems(
        delegate (T removeItem) {
          activeList.Remove(removeItem);
        }
      );
      
      removeList.Clear();
    }
  }
}
