namespace TelraTia.PackDefinitionModule
{
	/// <summary>
	/// A pack: named items (trains, tracks, or other packs) unlocked together. Its name is also its store product's ID.
	/// </summary>
	public sealed class Pack
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TelraTia.PackDefinitionModule.Pack"/> class.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="items">The names of the items.</param>
		/// <param name="isFree">Whether the pack is given for free.</param>
		/// <param name="isDisabled">Whether the pack is out of the store.</param>
		public Pack(string name, System.Collections.ArrayList items, bool isFree, bool isDisabled)
		{
			m_Name = name;
			m_IsFree = isFree;
			m_IsDisabled = isDisabled;

			if (null != items)
			{
				for (int i = 0; i < items.Count; i++)
				{
					m_Items.Add(new PackItem(items[i].ToString()));
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TelraTia.PackDefinitionModule.Pack"/> class: a copy of a pack, made free or disabled anew.
		/// </summary>
		public Pack(Pack pack, bool isFree, bool isDisabled)
		{
			m_Name = pack.Name;
			m_Items.AddRange(pack.Items);
			m_IsFree = isFree;
			m_IsDisabled = isDisabled;
		}

		#region Properties ***********************************************************************

		private const string DEFAULT_PACK = "DEFAULT_PACK";

		private readonly string m_Name;
		private readonly System.Collections.Generic.List<PackItem> m_Items = new System.Collections.Generic.List<PackItem>();
		private readonly bool m_IsFree;
		private readonly bool m_IsDisabled;

		public string Name
		{
			get{ return m_Name; }
		}

		public System.Collections.Generic.List<PackItem> Items
		{
			get{ return m_Items; }
		}

		public bool IsFree
		{
			get{ return m_IsFree; }
		}

		public bool IsDisabled
		{
			get{ return m_IsDisabled; }
		}

		/// <summary>
		/// Whether this is the default pack, which holds what every player has.
		/// </summary>
		public bool IsDefaultPack
		{
			get{ return m_Name == DEFAULT_PACK; }
		}
		#endregion // Properties


		#region Methods **************************************************************************

		public bool Contains(string itemName)
		{
			return (null != GetItem(itemName));
		}

		public PackItem GetItem(string itemName)
		{
			return m_Items.Find(item => null != item && item.Name == itemName);
		}
		#endregion // Methods
	}
}
