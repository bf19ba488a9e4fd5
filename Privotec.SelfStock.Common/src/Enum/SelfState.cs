/*
 * Upload stage of a recorded action: Default, Uploading or Uploaded.
 */
using System;

namespace Privotec.SelfStock.Common.Enum
{
	public enum SelfState
	{
		Default,
		Uploading,
		Uploaded,
	}
}
