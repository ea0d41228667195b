using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public static class LinqExtensions
{
  /// <summary>
  /// Executes an action on a collection of elements for which you also have an index
  /// </summary>
  /// <param name="action">To be executed at each index. The second int parameter is the current index</param>
  public static void ForEach<T>(this IEnumerable<T> ie, Action<T, int> action)
  {
    // The index starts at 0 and increases by one for each element, in enumeration order.
    var i = 0;
    foreach (var e in ie) action(e, i++);
  }
}
