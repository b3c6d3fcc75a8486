// Stands in for Steamworks.NET's AppId_t: a Steam application (or DLC) id.
using System;

namespace Steamworks
{
	public struct AppId_t : IEquatable<AppId_t>
	{
		private readonly uint m_AppId;

		public AppId_t(uint value)
		{
			m_AppId = value;
		}

		public bool Equals(AppId_t other)
		{
			return m_AppId == other.m_AppId;
		}

		public override bool Equals(object obj)
		{
			return obj is AppId_t && Equals((AppId_t)obj);
		}

		public override int GetHashCode()
		{
			return m_AppId.GetHashCode();
		}
	}
}
