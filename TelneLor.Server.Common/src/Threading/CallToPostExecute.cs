/*
 * Flags that choose when a post-execute callback applies; Always is the union of the canceled and
 * not-canceled bits.
 */
using System;

namespace TelneLor.Server.Common.Threading
{
	[Flags]
	public enum CallToPostExecute
	{
		Never = 0x00,
		WhenWorkItemCanceled = 0x01,
		WhenWorkItemNotCanceled = 0x02,
		Always = WhenWorkItemCanceled | WhenWorkItemNotCanceled,
	}
}
