/*
 * Converts between the combined Side enum and collections of StrictSide values, as extension
 * methods that map Left, Right, Both and None in both directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Galmeria.Phoenix.Configuration;

namespace Galmeria.Phoenix.CommonUI.Support
{
  public static class SideHelper
  {
    public static StrictSide[] ToStrictSides(this Side side)
    {
      // Any value other than the four named members, such as an integer cast to Side, throws
      // InvalidEnumArgumentException.
      return side switch
      {
        Side.Left => new StrictSide[] {StrictSide.Left},
        Side.Right => new StrictSide[] {StrictSide.Right},
        Side.Both => new StrictSide[] {StrictSide.Left, StrictSide.Right},
        Side.None => Array.Empty<StrictSide>(),
        _ => throw new InvalidEnumArgumentException($"SideHelper.ToStrictSides invalid Side {nameof(side)}: {side}"),
      };
    }

    public static Side ToSide(this IEnumerable<StrictSide> strictSides)
    {
      var leftExists = false;
      var rightExists = false;

      // Order and duplicates do not matter: {Right, Left, Right} gives Both, and an empty sequence
      // gives None.
      foreach (var side in strictSides)
      {
        leftExists |= side == StrictSide.Left;
        rightExists |= StrictSide.Right == side;
      }

      var result = Side.None;

      if (leftExists && rightExists)
      {
        result = Side.Both;
      }
      else if (leftExists)
      {
        result = Side.Left;
      }
      else if (rightExists)
      {
        result = Side.Right;
      }

      return result;
    }
  }
}
