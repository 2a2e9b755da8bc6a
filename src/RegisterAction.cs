/*
 * Two delegate types that take any number of untyped arguments as one object array.
 */
using UnityEngine;

public delegate void RegisterEvent(params object[] args);
public delegate void RegisterCallBack(params object[] args);
