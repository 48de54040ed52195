namespace De.Lantavo.Common
{
   using System;
   using System.Collections;
   using System.Collections.Generic;

   /// <summary>
   /// Holds items in ascending order of their priority; not thread-safe.
   /// </summary>
   /// <typeparam name="T">The type of the items.</typeparam>
   /// <typeparam name="P">The type of the priority.</typeparam>
   public class LantavoPrioritizedCollection<T, P> : IEnumerable<T>
      where P : IComparable<P>
   {
      /// <summary>
      /// The items, lowest priority first.
      /// </summary>
      private readonly List<T> _items = new List<T>();

      /// <summary>
      /// Gets an item's priority.
      /// </summary>
      private readonly Func<T, P> _priority;

      /// <summary>
      /// Initializes a new instance of the <see cref="LantavoPrioritizedCollection{T, P}" /> class.
      /// </summary>
      /// <param name="priority">Gets an item's priority.</param>
      public LantavoPrioritizedCollection(Func<T, P> priority)
      {
         this._priority = priority;
      }

      /// <summary>
      /// Gets the number of items.
      /// </summary>
      public int Count
      {
         get { return this._items.Count; }
      }

      /// <summary>
      /// Puts an item in ascending order of priority.
      /// </summary>
      /// <param name="item">The item.</param>
      /// <param name="afterEqualPriority"><c>true</c> to put it after items of equal priority, <c>false</c> to put it before them.</param>
      public void Include(T item, bool afterEqualPriority)
      {
         P priority = this._priority(item);
         int index = 0;
         while (index < this._items.Count)
         {
            int comparison = this._priority(this._items[index]).CompareTo(priority);
            if (comparison > 0 || (comparison == 0 && !afterEqualPriority))
            {
               break;
            }

            index++;
         }

         this._items.Insert(index, item);
      }

      /// <summary>
      /// Removes the first item, the one of lowest priority.
      /// </summary>
      /// <param name="item">The removed item, or the default when the collection is empty.</param>
      /// <returns><c>true</c> if an item was removed.</returns>
      public bool TryRemoveFirst(out T item)
      {
         if (this._items.Count == 0)
         {
            item = default(T);
            return false;
         }

         item = this._items[0];
         this._items.RemoveAt(0);
         return true;
      }

      /// <summary>
      /// Removes an item.
      /// </summary>
      /// <param name="item">The item.</param>
      /// <returns><c>true</c> if the item was found and removed.</returns>
      public bool Remove(T item)
      {
         return this._items.Remove(item);
      }

      /// <summary>
      /// Removes all items.
      /// </summary>
      public void Clear()
      {
         this._items.Clear();
      }

      /// <summary>
      /// Returns an enumerator over the items, lowest priority first.
      /// </summary>
      /// <returns>The enumerator.</returns>
      public IEnumerator<T> GetEnumerator()
      {
         return this._items.GetEnumerator();
      }

      /// <summary>
      /// Returns an enumerator over the items, lowest priority first.
      /// </summary>
      /// <returns>The enumerator.</returns>
      IEnumerator IEnumerable.GetEnumerator()
      {
         return this.GetEnumerator();
      }
   }
}
