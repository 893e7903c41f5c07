/*
 * Base for video providers, split into plain and rewarded shows. Priority and Enabled come from
 * the subclass's remote Config on each access, and Enabled also needs the component itself to be
 * enabled.
 */
using System;
using UnityEngine;

namespace Ads
{
	public abstract partial class Video : MonoBehaviour
	{
		public class Config
		{
			public static readonly Config Default = new Config();
			public int Priority;
			public bool Enabled;
		}
		
		public int Priority { get { return GetConfig().Priority; } }
		public bool Enabled { get { return enabled && GetConfig().Enabled; } }
	}
}
