/*
 * Declares a Screenshot type with a no-argument constructor and a static Save method.
 */
using UnityEngine;

public class Screenshot
{
  public Screenshot()
  {

  }

  public static void Save()
  {
  }
}
