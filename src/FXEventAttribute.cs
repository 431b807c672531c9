/*
 * FXEventAttribute can be applied several times and records each track type an event class is
 * declared for. FXEventMessageAttribute stores a single message id string.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]   
public class FXEventAttribute : Attribute
{
	private Type fxTrackTypeRequired;
	
	public FXEventAttribute(Type trackClass) 
	{
		fxTrackTypeRequired = trackClass;
	}
		  
	public Type FXTrackRequired
	{
		get {return fxTrackTypeRequired;}
	}
}

public class FXEventMessageAttribute : Attribute
{
	private string messageId = string.Empty;
	
	public FXEventMessageAttribute(string id)
	{
		messageId = id;
	}
	
	public string MessageId
	{
		get {return messageId;}
	}
}
