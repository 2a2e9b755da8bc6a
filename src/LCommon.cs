/*
 * A static class with no members, holding no state or helpers.
 */
using UnityEngine;

public static class LCommon
{

}
