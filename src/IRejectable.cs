/*
 * Anything that can be failed with an exception.
 */
using System;

namespace PELSALIA.AoK
{
  public interface IRejectable
  {
      void Reject(Exception ex);
  }
}
