using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using SQLCRLib.SQLSnapshot;

internal sealed class DatabaseNodeBuilder : ISnapshotRowQuery
{
	public List<SnapshotItem> BuildEntries(string parentPath, string objectName, string details)
	{
		List<SnapshotItem> list = new List<SnapshotItem>();
		string fieldValue = TextParser.ExtractFirstField(details, StringResolver.ResolveString(-815893763));
		string roleValue = string.Empty;
		if (string.IsNullOrEmpty(fieldValue))
		{
			fieldValue = details;
		}
		list.Add(new SnapshotItem(StringResolver.ResolveString(-815893797), parentPath + StringResolver.ResolveString(-815893819), StringResolver.ResolveString(-815909396), StringResolver.ResolveString(-815907859), StringResolver.ResolveString(-815909137), fieldValue));
		string optionValue = TextParser.ExtractFirstField(details, StringResolver.ResolveString(-815893980));
		if (optionValue.Equals(StringResolver.ResolveString(-815914217)))
		{
			roleValue = TextParser.ExtractFirstField(details, StringResolver.ResolveString(-815894009));
			list.Add(new SnapshotItem(StringResolver.ResolveString(-815894029), parentPath + StringResolver.ResolveString(-815894064), StringResolver.ResolveString(-815909396), StringResolver.ResolveString(-815908335), StringResolver.ResolveString(-815909487), roleValue));
		}
		string ownerName = TextParser.ExtractFirstField(details, StringResolver.ResolveString(-815893725));
		if (!string.IsNullOrEmpty(ownerName))
		{
			list.Add(new SnapshotItem(StringResolver.ResolveString(-815893743) + ownerName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815916122) + ownerName, ownerName, StringResolver.ResolveString(-815907859), StringResolver.ResolveString(-815909137), fieldValue));
		}
		return list;
	}
}
[DebuggerNonUserCode]
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
internal sealed class Resources2
{
	private static ResourceManager resourceManager;

	private static CultureInfo resourceCulture;

	internal static ResourceManager GetResourceManager()
	{
		if (object.ReferenceEquals(resourceManager, null))
		{
			resourceManager = new ResourceManager(StringResolver.ResolveString(-815894147), typeof(Resources2).Assembly);
		}
		return resourceManager;
	}

	internal static CultureInfo GetCulture()
	{
		return resourceCulture;
	}

	internal static void SetCulture(CultureInfo culture)
	{
		resourceCulture = culture;
	}

	internal static string GetMessage01()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815894183), resourceCulture);
	}

	internal static string GetMessage02()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815894193), resourceCulture);
	}

	internal static string GetMessage03()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815894218), resourceCulture);
	}

	internal static string GetMessage04()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815894230), resourceCulture);
	}

	internal static string GetMessage05()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815894241), resourceCulture);
	}

	internal static string GetMessage06()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815894256), resourceCulture);
	}

	internal static string GetMessage07()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815894268), resourceCulture);
	}

	internal static string GetMessage08()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815894301), resourceCulture);
	}

	internal static string GetMessage09()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815894341), resourceCulture);
	}

	internal static string GetMessage10()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815894377), resourceCulture);
	}

	internal static string GetMessage11()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815894422), resourceCulture);
	}

	internal static string GetMessage12()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815894431), resourceCulture);
	}

	internal static string GetMessage13()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815894445), resourceCulture);
	}

	internal static string GetMessage14()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815894460), resourceCulture);
	}

	internal static string GetMessage15()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815894473), resourceCulture);
	}

	internal static string GetMessage16()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815894488), resourceCulture);
	}

	internal static string GetMessage17()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815894502), resourceCulture);
	}

	internal static string GetMessage18()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815890434), resourceCulture);
	}

	internal static string GetMessage19()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815890464), resourceCulture);
	}

	internal static string GetMessage20()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815890502), resourceCulture);
	}

	internal static string GetMessage21()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815890532), resourceCulture);
	}

	internal static string GetMessage22()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815890559), resourceCulture);
	}

	internal static string GetMessage23()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815890589), resourceCulture);
	}

	internal static string GetMessage24()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815890622), resourceCulture);
	}

	internal static string GetMessage25()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815890654), resourceCulture);
	}

	internal static string GetMessage26()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815890682), resourceCulture);
	}

	internal static string GetMessage27()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815890716), resourceCulture);
	}

	internal static string GetMessage28()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815890747), resourceCulture);
	}

	internal static string GetMessage29()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815890775), resourceCulture);
	}

	internal static string GetMessage30()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815890815), resourceCulture);
	}

	internal static string GetMessage31()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815890847), resourceCulture);
	}

	internal static string GetMessage32()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815890862), resourceCulture);
	}

	internal static string GetMessage33()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815890874), resourceCulture);
	}

	internal static string GetMessage34()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815890887), resourceCulture);
	}

	internal static string GetMessage35()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815890901), resourceCulture);
	}

	internal static string GetMessage36()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815890917), resourceCulture);
	}

	internal static string GetMessage37()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(-815890931), resourceCulture);
	}
}
internal sealed class SnapshotNodeBuilder : ISnapshotRowQuery
{
	private string referenceInfo = string.Empty;

	public SnapshotNodeBuilder(string info)
	{
		referenceInfo = info;
	}

	public List<SnapshotItem> BuildEntries(string parentPath, string objectName, string details)
	{
		List<SnapshotItem> list = new List<SnapshotItem>();
		objectName = StringResolver.ResolveString(-815909396);
		string rawDetails = string.Empty;
		string[] parts;
		string secondPart = string.Empty;
		string firstPart = string.Empty;
		string schemaName = string.Empty;
		string tableName = string.Empty;
		string columnName = string.Empty;
		string key = string.Empty;
		if (details.ToUpper().Contains(StringResolver.ResolveString(-815909404)))
		{
			parts = details.Split(StringResolver.ResolveString(-815908902).ToCharArray());
			firstPart = parts[0].Substring(parts[0].IndexOf(StringResolver.ResolveString(-815909420), StringComparison.OrdinalIgnoreCase) + 2, parts[0].LastIndexOf(StringResolver.ResolveString(-815908926)) - parts[0].IndexOf(StringResolver.ResolveString(-815909420), StringComparison.OrdinalIgnoreCase) - 2);
			secondPart = parts[1].Substring(parts[1].IndexOf(StringResolver.ResolveString(-815909420), StringComparison.OrdinalIgnoreCase) + 2, parts[1].LastIndexOf(StringResolver.ResolveString(-815908926)) - parts[1].IndexOf(StringResolver.ResolveString(-815909420), StringComparison.OrdinalIgnoreCase) - 2);
			parts = firstPart.Split(StringResolver.ResolveString(-815909427).ToCharArray());
			schemaName = parts[0];
			tableName = parts[1];
			columnName = parts[2].Replace(StringResolver.ResolveString(-815908910), string.Empty).Replace(StringResolver.ResolveString(-815908918), string.Empty);
			key = StringResolver.ResolveString(-815909051) + objectName + StringResolver.ResolveString(-815909080) + DetailsType.DB_Table + StringResolver.ResolveString(-815909435) + schemaName + StringResolver.ResolveString(-815909427) + tableName + StringResolver.ResolveString(-815909080) + DetailsType.DB_Column + StringResolver.ResolveString(-815909435) + columnName + StringResolver.ResolveString(-815909080);
			list.Add(new SnapshotItem(key, parentPath + StringResolver.ResolveString(-815909088) + objectName + StringResolver.ResolveString(-815909443) + schemaName + StringResolver.ResolveString(-815909427) + tableName + StringResolver.ResolveString(-815909460) + columnName, columnName, StringResolver.ResolveString(-815909476), StringResolver.ResolveString(-815909487)));
			columnName = secondPart.Replace(StringResolver.ResolveString(-815908910), string.Empty).Replace(StringResolver.ResolveString(-815908918), string.Empty);
			key = StringResolver.ResolveString(-815909051) + objectName + StringResolver.ResolveString(-815909080) + DetailsType.DB_Table + StringResolver.ResolveString(-815909435) + schemaName + StringResolver.ResolveString(-815909427) + tableName + StringResolver.ResolveString(-815909080) + DetailsType.DB_Column + StringResolver.ResolveString(-815909435) + columnName + StringResolver.ResolveString(-815909080);
			list.Add(new SnapshotItem(key, parentPath + StringResolver.ResolveString(-815909088) + objectName + StringResolver.ResolveString(-815909443) + schemaName + StringResolver.ResolveString(-815909427) + tableName + StringResolver.ResolveString(-815909460) + columnName, columnName, StringResolver.ResolveString(-815909476), StringResolver.ResolveString(-815909501)));
		}
		else if (!string.IsNullOrEmpty(referenceInfo))
		{
			parts = details.Split(StringResolver.ResolveString(-815908902).ToCharArray());
			firstPart = parts[0].Substring(parts[0].IndexOf(StringResolver.ResolveString(-815909420), StringComparison.OrdinalIgnoreCase) + 2, parts[0].LastIndexOf(StringResolver.ResolveString(-815908926)) - parts[0].IndexOf(StringResolver.ResolveString(-815909420), StringComparison.OrdinalIgnoreCase) - 2);
			secondPart = parts[1].Substring(parts[1].IndexOf(StringResolver.ResolveString(-815909420), StringComparison.OrdinalIgnoreCase) + 2, parts[1].LastIndexOf(StringResolver.ResolveString(-815908926)) - parts[1].IndexOf(StringResolver.ResolveString(-815909420), StringComparison.OrdinalIgnoreCase) - 2).Replace(StringResolver.ResolveString(-815908910), string.Empty).Replace(StringResolver.ResolveString(-815908918), string.Empty);
			parts = firstPart.Split(StringResolver.ResolveString(-815909427).ToCharArray());
			schemaName = parts[0].Replace(StringResolver.ResolveString(-815908910), string.Empty).Replace(StringResolver.ResolveString(-815908918), string.Empty);
			tableName = parts[1].Replace(StringResolver.ResolveString(-815908910), string.Empty).Replace(StringResolver.ResolveString(-815908918), string.Empty);
			columnName = secondPart.Replace(StringResolver.ResolveString(-815908910), string.Empty).Replace(StringResolver.ResolveString(-815908918), string.Empty);
			key = StringResolver.ResolveString(-815909051) + objectName + StringResolver.ResolveString(-815909080) + DetailsType.DB_Table + StringResolver.ResolveString(-815909435) + schemaName + StringResolver.ResolveString(-815909427) + tableName + StringResolver.ResolveString(-815909080);
			list.Add(new SnapshotItem(key, parentPath + StringResolver.ResolveString(-815909088) + objectName + StringResolver.ResolveString(-815909443) + schemaName + StringResolver.ResolveString(-815909427) + tableName, columnName, StringResolver.ResolveString(-815909513), StringResolver.ResolveString(-815909487)));
			key = StringResolver.ResolveString(-815909051) + objectName + StringResolver.ResolveString(-815909080) + DetailsType.DB_View + StringResolver.ResolveString(-815909435) + schemaName + StringResolver.ResolveString(-815909427) + tableName + StringResolver.ResolveString(-815909080);
			list.Add(new SnapshotItem(key, parentPath + StringResolver.ResolveString(-815909088) + objectName + StringResolver.ResolveString(-815909525) + schemaName + StringResolver.ResolveString(-815909427) + tableName, schemaName + StringResolver.ResolveString(-815909427) + columnName, StringResolver.ResolveString(-815909539), StringResolver.ResolveString(-815909487)));
			key = StringResolver.ResolveString(-815909051) + objectName + StringResolver.ResolveString(-815909080) + DetailsType.DB_StoredProcedure + StringResolver.ResolveString(-815909435) + schemaName + StringResolver.ResolveString(-815909427) + tableName + StringResolver.ResolveString(-815909080);
			list.Add(new SnapshotItem(key, parentPath + StringResolver.ResolveString(-815909088) + objectName + StringResolver.ResolveString(-815909552) + schemaName + StringResolver.ResolveString(-815909427) + tableName, schemaName + StringResolver.ResolveString(-815909427) + columnName, StringResolver.ResolveString(-815909578), StringResolver.ResolveString(-815909487)));
			key = StringResolver.ResolveString(-815909051) + objectName + StringResolver.ResolveString(-815909080) + DetailsType.DB_StoredProcedure + StringResolver.ResolveString(-815909435) + schemaName + StringResolver.ResolveString(-815909427) + secondPart + StringResolver.ResolveString(-815909080);
			list.Add(new SnapshotItem(key, parentPath + StringResolver.ResolveString(-815909088) + objectName + StringResolver.ResolveString(-815909552) + schemaName + StringResolver.ResolveString(-815909427) + secondPart, schemaName + StringResolver.ResolveString(-815909427) + columnName, StringResolver.ResolveString(-815909578), StringResolver.ResolveString(-815909501)));
			key = StringResolver.ResolveString(-815909051) + objectName + StringResolver.ResolveString(-815909080) + DetailsType.DB_View + StringResolver.ResolveString(-815909435) + schemaName + StringResolver.ResolveString(-815909427) + secondPart + StringResolver.ResolveString(-815909080);
			list.Add(new SnapshotItem(key, parentPath + StringResolver.ResolveString(-815909088) + objectName + StringResolver.ResolveString(-815909525) + schemaName + StringResolver.ResolveString(-815909427) + secondPart, schemaName + StringResolver.ResolveString(-815909427) + columnName, StringResolver.ResolveString(-815909539), StringResolver.ResolveString(-815909501)));
			key = StringResolver.ResolveString(-815909051) + objectName + StringResolver.ResolveString(-815909080) + DetailsType.DB_Table + StringResolver.ResolveString(-815909435) + schemaName + StringResolver.ResolveString(-815909427) + secondPart + StringResolver.ResolveString(-815909080);
			list.Add(new SnapshotItem(key, parentPath + StringResolver.ResolveString(-815909088) + objectName + StringResolver.ResolveString(-815909443) + schemaName + StringResolver.ResolveString(-815909427) + secondPart, columnName, StringResolver.ResolveString(-815909513), StringResolver.ResolveString(-815909501)));
		}
		else
		{
			rawDetails = details;
			list.Add(new SnapshotItem(StringResolver.ResolveString(-815909051) + objectName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815909088) + objectName + StringResolver.ResolveString(-815909599), objectName, StringResolver.ResolveString(-815909235), StringResolver.ResolveString(-815909137), rawDetails));
		}
		return list;
	}
}
internal sealed class ServerNodeBuilder : ISnapshotRowQuery
{
	public List<SnapshotItem> BuildEntries(string parentPath, string objectName, string details)
	{
		List<SnapshotItem> list = new List<SnapshotItem>();
		string serverName = TextParser.ExtractFirstField(details, StringResolver.ResolveString(-815908963));
		list.Add(new SnapshotItem(StringResolver.ResolveString(-815893947) + serverName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815916724) + serverName, serverName, StringResolver.ResolveString(-815908335), StringResolver.ResolveString(-815909137)));
		return list;
	}
}
internal sealed class ColumnNodeBuilder : ISnapshotRowQuery
{
	public List<SnapshotItem> BuildEntries(string parentPath, string objectName, string details)
	{
		List<SnapshotItem> list = new List<SnapshotItem>();
		string description = StringResolver.ResolveString(-815909286) + TextParser.ExtractFirstField(details, StringResolver.ResolveString(-815908963));
		string kind = TextParser.ExtractFirstField(details, StringResolver.ResolveString(-815909002));
		string itemName = TextParser.ExtractFirstField(details, StringResolver.ResolveString(-815909022));
		if (kind.Equals(StringResolver.ResolveString(-815909042), StringComparison.OrdinalIgnoreCase))
		{
			list.Add(new SnapshotItem(StringResolver.ResolveString(-815909051) + objectName + StringResolver.ResolveString(-815909061) + itemName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815909088) + objectName + StringResolver.ResolveString(-815909106) + itemName + StringResolver.ResolveString(-815908918), itemName, StringResolver.ResolveString(-815909124), StringResolver.ResolveString(-815909137), description));
		}
		else if (kind.Equals(StringResolver.ResolveString(-815909154), StringComparison.OrdinalIgnoreCase))
		{
			list.Add(new SnapshotItem(StringResolver.ResolveString(-815909051) + objectName + StringResolver.ResolveString(-815909165) + itemName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815909088) + objectName + StringResolver.ResolveString(-815909183) + itemName, itemName, StringResolver.ResolveString(-815909210), StringResolver.ResolveString(-815909137), description));
		}
		else if (!details.ToUpper().Contains(StringResolver.ResolveString(-815909221)))
		{
			list.Add(new SnapshotItem(StringResolver.ResolveString(-815909051) + objectName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815909088) + objectName, objectName, StringResolver.ResolveString(-815909235), StringResolver.ResolveString(-815909137), description));
		}
		return list;
	}
}
internal sealed class ConstraintNodeBuilder : ISnapshotRowQuery
{
	public List<SnapshotItem> BuildEntries(string parentPath, string objectName, string details)
	{
		List<SnapshotItem> list = new List<SnapshotItem>();
		string description = StringResolver.ResolveString(-815909252) + TextParser.ExtractFirstField(details, StringResolver.ResolveString(-815908963)) + StringResolver.ResolveString(-815908977) + TextParser.ExtractFirstField(details, StringResolver.ResolveString(-815908985));
		string kind = TextParser.ExtractFirstField(details, StringResolver.ResolveString(-815909002));
		string itemName = TextParser.ExtractFirstField(details, StringResolver.ResolveString(-815909022));
		if (kind.Equals(StringResolver.ResolveString(-815909042), StringComparison.OrdinalIgnoreCase))
		{
			list.Add(new SnapshotItem(StringResolver.ResolveString(-815909051) + objectName + StringResolver.ResolveString(-815909061) + itemName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815909088) + objectName + StringResolver.ResolveString(-815909106) + itemName + StringResolver.ResolveString(-815908918), itemName, StringResolver.ResolveString(-815909124), StringResolver.ResolveString(-815909137), description));
		}
		else if (kind.Equals(StringResolver.ResolveString(-815909154), StringComparison.OrdinalIgnoreCase))
		{
			list.Add(new SnapshotItem(StringResolver.ResolveString(-815909051) + objectName + StringResolver.ResolveString(-815909165) + itemName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815909088) + objectName + StringResolver.ResolveString(-815909183) + itemName, itemName, StringResolver.ResolveString(-815909210), StringResolver.ResolveString(-815909137), description));
		}
		else if (!details.ToUpper().Contains(StringResolver.ResolveString(-815909221)))
		{
			list.Add(new SnapshotItem(StringResolver.ResolveString(-815909051) + objectName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815909088) + objectName, objectName, StringResolver.ResolveString(-815909235), StringResolver.ResolveString(-815909137), description));
		}
		return list;
	}
}
internal sealed class TriggerNodeBuilder : ISnapshotRowQuery
{
	public List<SnapshotItem> BuildEntries(string parentPath, string objectName, string details)
	{
		List<SnapshotItem> list = new List<SnapshotItem>();
		string description = StringResolver.ResolveString(-815909252) + TextParser.ExtractFirstField(details, StringResolver.ResolveString(-815908963)) + StringResolver.ResolveString(-815908977) + TextParser.ExtractFirstField(details, StringResolver.ResolveString(-815908985));
		string kind = TextParser.ExtractFirstField(details, StringResolver.ResolveString(-815909002));
		string itemName = TextParser.ExtractFirstField(details, StringResolver.ResolveString(-815909022));
		if (kind.Equals(StringResolver.ResolveString(-815909042), StringComparison.OrdinalIgnoreCase))
		{
			list.Add(new SnapshotItem(StringResolver.ResolveString(-815909051) + objectName + StringResolver.ResolveString(-815909061) + itemName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815909088) + objectName + StringResolver.ResolveString(-815909106) + itemName + StringResolver.ResolveString(-815908918), itemName, StringResolver.ResolveString(-815909124), StringResolver.ResolveString(-815909137), description));
		}
		else if (kind.Equals(StringResolver.ResolveString(-815909154), StringComparison.OrdinalIgnoreCase))
		{
			list.Add(new SnapshotItem(StringResolver.ResolveString(-815909051) + objectName + StringResolver.ResolveString(-815909165) + itemName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815909088) + objectName + StringResolver.ResolveString(-815909183) + itemName, itemName, StringResolver.ResolveString(-815909210), StringResolver.ResolveString(-815909137), description));
		}
		else if (!details.ToUpper().Contains(StringResolver.ResolveString(-815909221)))
		{
			list.Add(new SnapshotItem(StringResolver.ResolveString(-815909051) + objectName + StringResolver.ResolveString(-815909080), parentPath + StringResolver.ResolveString(-815909088) + objectName, objectName, StringResolver.ResolveString(-815909235), StringResolver.ResolveString(-815909137), description));
		}
		return list;
	}
}
internal sealed class SchemaNodeBuilder : ISnapshotRowQuery
{
	public List<SnapshotItem> BuildEntries(string parentPath, string objectName, string details)
	{
		List<SnapshotItem> list = new List<SnapshotItem>();
		string fieldValue = TextParser.ExtractFirstField(details, StringResolver.ResolveString(-815893763));
		if (string.IsNullOrEmpty(fieldValue))
		{
			fieldValue = details;
		}
		list.Add(new SnapshotItem(StringResolver.ResolveString(-815893797), parentPath + StringResolver.ResolveString(-815893819), StringResolver.ResolveString(-815909396), StringResolver.ResolveString(-815907859), StringResolver.ResolveString(-815909137), fieldValue));
		return list;
	}
}
internal sealed class AgentJobNodeBuilder : ISnapshotRowQuery
{
	public List<SnapshotItem> BuildEntries(string parentPath, string objectName, string details)
	{
		List<SnapshotItem> list = new List<SnapshotItem>();
		string fieldValue = TextParser.ExtractFirstField(details, StringResolver.ResolveString(-815893763));
		if (string.IsNullOrEmpty(fieldValue))
		{
			fieldValue = details;
		}
		list.Add(new SnapshotItem(DetailsType.SQLAgent_Job + StringResolver.ResolveString(-815893861) + DetailsType.SQLAgent_Job_Step + StringResolver.ResolveString(-815893861), parentPath + StringResolver.ResolveString(-815893901), StringResolver.ResolveString(-815909396), StringResolver.ResolveString(-815908155), StringResolver.ResolveString(-815909487), fieldValue));
		return list;
	}
}
internal sealed class NodeDispatcher : ISqlRowReader
{
	public List<SnapshotItem> ReadEntries(SqlDataReader reader, string parentPath)
	{
		ISnapshotRowQuery builder = null;
		string objectType = reader[StringResolver.ResolveString(-815892750)].ToString().ToLower();
		if (string.IsNullOrEmpty(objectType))
		{
			return new List<SnapshotItem>();
		}
		string objectName = reader[StringResolver.ResolveString(-815892765)].ToString();
		string details = reader[StringResolver.ResolveString(-815892786)].ToString();
		if (StringSwitchMaps.NodeBuilderIndexes == null)
		{
			Dictionary<string, int> dictionary = new Dictionary<string, int>(20);
			dictionary.Add(StringResolver.ResolveString(-815892799), 0);
			dictionary.Add(StringResolver.ResolveString(-815892830), 1);
			dictionary.Add(StringResolver.ResolveString(-815892862), 2);
			dictionary.Add(StringResolver.ResolveString(-815892892), 3);
			dictionary.Add(StringResolver.ResolveString(-815892917), 4);
			dictionary.Add(StringResolver.ResolveString(-815892933), 5);
			dictionary.Add(StringResolver.ResolveString(-815892954), 6);
			dictionary.Add(StringResolver.ResolveString(-815892969), 7);
			dictionary.Add(StringResolver.ResolveString(-815892989), 8);
			dictionary.Add(StringResolver.ResolveString(-815893009), 9);
			dictionary.Add(StringResolver.ResolveString(-815893032), 10);
			dictionary.Add(StringResolver.ResolveString(-815893056), 11);
			dictionary.Add(StringResolver.ResolveString(-815893080), 12);
			dictionary.Add(StringResolver.ResolveString(-815893103), 13);
			dictionary.Add(StringResolver.ResolveString(-815893131), 14);
			dictionary.Add(StringResolver.ResolveString(-815893159), 15);
			dictionary.Add(StringResolver.ResolveString(-815893181), 16);
			dictionary.Add(StringResolver.ResolveString(-815893208), 17);
			dictionary.Add(StringResolver.ResolveString(-815893231), 18);
			dictionary.Add(StringResolver.ResolveString(-815893258), 19);
			StringSwitchMaps.NodeBuilderIndexes = dictionary;
		}
		int value;
		if (StringSwitchMaps.NodeBuilderIndexes.TryGetValue(objectType, out value))
		{
			switch (value)
			{
			case 0:
				builder = new MultiEntryBuilder();
				break;
			case 1:
				builder = new ConstraintNodeBuilder();
				break;
			case 2:
				builder = new TableItemBuilder();
				break;
			case 3:
				builder = new ProcedureItemBuilder();
				break;
			case 4:
				builder = new ColumnItemBuilder();
				break;
			case 5:
				builder = new FallbackEntryBuilder();
				break;
			case 6:
				builder = new DatabaseItemBuilder();
				break;
			case 7:
				builder = new ScheduleItemBuilder();
				break;
			case 8:
				builder = new ServerItemBuilder();
				break;
			case 9:
				builder = new JobStepItemBuilder();
				break;
			case 10:
				builder = new AgentJobItemBuilder();
				break;
			case 11:
				builder = new AgentJobNodeBuilder();
				break;
			case 12:
				builder = new DependentEntryBuilder();
				break;
			case 13:
				builder = new ServerNodeBuilder();
				break;
			case 14:
				builder = new PlainEntryBuilder();
				break;
			case 15:
				builder = new LoginItemBuilder();
				break;
			case 16:
				builder = new SchemaItemBuilder();
				break;
			case 17:
				builder = new RoleNodeBuilder();
				break;
			case 18:
				builder = new SchemaNodeBuilder();
				break;
			case 19:
				builder = new DatabaseNodeBuilder();
				break;
			}
		}
		if (builder == null)
		{
			return new List<SnapshotItem>();
		}
		return builder.BuildEntries(parentPath, objectName, details);
	}
}
internal sealed class RoleNodeBuilder : ISnapshotRowQuery
{
	public List<SnapshotItem> BuildEntries(string parentPath, string objectName, string details)
	{
		List<SnapshotItem> list = new List<SnapshotItem>();
		string roleValue = TextParser.ExtractFirstField(details, StringResolver.ResolveString(-815894009));
		if (string.IsNullOrEmpty(roleValue))
		{
			roleValue = details;
		}
		list.Add(new SnapshotItem(StringResolver.ResolveString(-815894029), parentPath + StringResolver.ResolveString(-815894064), StringResolver.ResolveString(-815909396), StringResolver.ResolveString(-815908335), StringResolver.ResolveString(-815909487), roleValue));
		return list;
	}
}
internal sealed class NodeNameResolver : ISqlRowReader
{
	public List<SnapshotItem> ReadEntries(SqlDataReader reader, string parentPath)
	{
		ISnapshotRowQuery builder = null;
		string details = reader[StringResolver.ResolveString(-815892786)].ToString();
		string objectName = reader[StringResolver.ResolveString(-815892765)].ToString();
		if (details.ToLower().Contains(StringResolver.ResolveString(-815892799)))
		{
			builder = new ModeItemBuilder();
		}
		else if (details.ToLower().Contains(StringResolver.ResolveString(-815892830)))
		{
			builder = new TriggerNodeBuilder();
		}
		else if (details.ToLower().Contains(StringResolver.ResolveString(-815892862)))
		{
			builder = new ColumnNodeBuilder();
		}
		else if (details.ToLower().Contains(StringResolver.ResolveString(-815892892)))
		{
			builder = new ProgramItemBuilder();
		}
		else if (details.ToLower().Contains(StringResolver.ResolveString(-815892917)))
		{
			builder = new SnapshotNodeBuilder(reader[StringResolver.ResolveString(-815893281)].ToString());
		}
		if (builder == null)
		{
			return new List<SnapshotItem>();
		}
		return builder.BuildEntries(parentPath, objectName, details);
	}
}
