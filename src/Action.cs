/*
 * Pairs a name with a test delegate and an action delegate, storing all three exactly as given.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public sealed class Action
{
	public string name;
	public TestDelegate testMethod;
	public ActionDelegate actionMethod;
	
	public Action(string name, TestDelegate testMethod, ActionDelegate actionMethod)
	{
		this.name = name;
		this.testMethod = testMethod;
		this.actionMethod = actionMethod;
	}
}
