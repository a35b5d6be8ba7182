using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Collections.Generic;

using Ixnerix.Solvorix.Core;
using Ixnerix.Solvorix.Core.Sql;

namespace Ixnerix.Solvorix.Core.Metadata.Serialization
{
	/// <summary>
	/// A class providing methods to serialize and deserialize domain objects shadows to and from xml documents or files
	/// </summary>
	public static class DomainSerializer
	{
		#region Fields and consts
		/// <summary>
		/// Attribute value that marks a one-to-one relation. The reader uses it as a case label and
		/// the writer emits it, so the two stay in step only while both share this constant.
		/// </summary>
		const		string					parentChildRelationTypeAttributeName = "parentChild";

		#endregion

		#region Properties

		/// <summary>
		/// Gets the domain configuration namespace.
		/// </summary>
		/// <value>The namespace.</value>
		public static string Namespace
		{
			get { return "http://www.solvorix.example/page/Open-Source.aspx/schemas/solvorix.configuration.xsd"; }
		}

		/// <summary>
		/// Gets the domain configuration namespace prefix.
		/// </summary>
		/// <value>The namespace prefix.</value>
		public static string Prefix
		{
			get { return "solvorix"; }
		}

		#endregion

		#region Deserialization

		/// <summary>
		/// Create a new Domain instance from a Xml string representation.
		/// </summary>
		/// <param name="xml">The xml string representation of the Domain.</param>
		/// <returns>A new Domain instance supporting the mapping structure specified in the document object specified</returns>
		public static MetadataStore DeserializeXml(string xml, SolvorixServer container)
		{
			XmlDocument doc = new XmlDocument();
			// With a null resolver, loading never fetches external DTDs or entities that the
			// document refers to.
			doc.XmlResolver = null;

			// Create a valid xml document or raise an exception
			try { doc.LoadXml(xml); }
			catch (Exception ex)
			{ throw new SolvorixSerializationException("Can not create a valid xml document with the supplied xml.", ex); }

			// Only parse failures are wrapped. Errors raised while mapping the loaded document
			// propagate unchanged.
			return Deserialize(doc, container);
		}

		/// <summary>
		/// Create a new Domain instance from a Xml representation specified by a filename reference.
		/// </summary>
		/// <param name="filename">A valid path to an Xml representation file of a Domain</param>
		/// <returns>A new Domain instance supporting the mapping structure specified in the document object specified</returns>
		public static MetadataStore DeserializeFile(string filename, SolvorixServer container)
		{
			// Check for parameters validity
			if(!File.Exists(filename))
				throw new SolvorixSerializationException(string.Format("Can not find the {0} file. Verify that the file exists.", filename));

			XmlDocument doc = new XmlDocument();
			// Same as above: external DTDs and entities are not resolved.
			doc.XmlResolver = null;

			// Create a valid xml document or raise an exception
			try	{ doc.Load(filename); }
			catch (Exception ex) { throw new SolvorixSerializationException("Can not create a valid xml document with the supplied file.", ex); }

			MetadataStore result = Deserialize(doc, container);

			// Return the new created domain
			return result;
		}

		/// <summary>
		/// Create a new Domain instance from a Xml document supporting the mapping structure.
		/// </summary>
		/// <param name="document">An xml Document supporting the mapping structure</param>
		/// <returns>A new Domain instance supporting the mapping structure specified in the document object specified</returns>
		public static MetadataStore Deserialize(
			XmlDocument document,
			SolvorixServer container)
		{
			// Instanciate a new domain
			MetadataStore domain = new MetadataStore();

			// Add its server container reference
			domain.Container = container;

			/*** Get all the domain attributes ***/
			foreach (XmlAttribute domainAttribute in document.DocumentElement.Attributes)
				switch (domainAttribute.Name)
				{
				case "name":
					domain.Name = domainAttribute.Value;
					break;
				}

			/*** Deserialize all the domain nodes ***/
			foreach (XmlNode node in document.DocumentElement.ChildNodes)
			{
				// Root children are matched by local name, so any namespace prefix is accepted.
				// Unknown elements and comment nodes fall through the switch and are ignored.
				switch (node.LocalName)
				{
				case "description":
					domain.Description = node.InnerText;
					break;
				case "connectionString":
					domain.ConnectionString = node.InnerText;
					break;
				case "caching":
					DeserializeCacheConfiguration(node, domain);
					break;
				case "gateway":
					DeserializeGatewayConfiguration(node);
					break;
				case "logger":
					DeserializeLoggerNode(node);
					break;
				case "errorReporting":
					DeserializeErrorReportingNode(node);
					break;
				case "businessEntities":
					// The entities nodes
					foreach (XmlNode entityNode in node.ChildNodes)
					{
						if (entityNode.Name != "entity") continue;

						// The dictionary key comes straight from the entityName attribute, which
						// must be present here. It is read before DeserializeShadow validates it.
						domain.Shadows.Add(entityNode.Attributes["entityName"].Value, DeserializeShadow(entityNode, domain));
					}
					break;
				}
			}

			// Return the created domain
			return domain;
		}

		/// <summary>
		/// Deserializes the gateway configuration node.
		/// </summary>
		/// <param name="node">The node.</param>
		static void DeserializeGatewayConfiguration(XmlNode node)
		{
			// Gateway settings are static, so each loaded document overwrites the values left by
			// the previous one.
			foreach (XmlAttribute attribute in node.Attributes)
				switch (attribute.Name)
				{
				case "remoted":
					// bool.Parse accepts "true" or "false" in any case. A value such as "1" or
					// "yes" throws FormatException, which is not wrapped.
					Gateway.Remoted =
						bool.Parse(attribute.Value);
					break;
				case "enableTransactions":
					Gateway.EnableTransactions =
						bool.Parse(attribute.Value);
					break;
				}
		}

		/// <summary>
		/// Deserializes the logger node.
		/// </summary>
		/// <param name="node">The node.</param>
		static void DeserializeLoggerNode(XmlNode node)
		{
			bool enabled = false;

			foreach (XmlAttribute attribute in node.Attributes)
				switch (attribute.Name)
				{
				case "enabled":
					enabled = bool.Parse(attribute.Value);
					break;
				}
		}

		/// <summary>
		/// Deserializes the error reporting node.
		/// </summary>
		/// <param name="node">The node.</param>
		static void DeserializeErrorReportingNode(XmlNode node)
		{
			// Get attributes
			bool enabled = false;
			// These values go to static SolvorixException members and apply process-wide, not per
			// domain.
			foreach (XmlAttribute attribute in node.Attributes)
				switch (attribute.Name)
				{
				case "signalationEmailAddress":
					SolvorixException.SignalationEmailAddress =
						attribute.Value;
					break;
				case "enabled":
					SolvorixException.SendErrorReport =
						bool.Parse(attribute.Value);
					break;
				case "enableLogger":
					enabled =
						bool.Parse(attribute.Value);
					break;
				}
		}

		/// <summary>
		/// Deserializes the for given business entity the indexes metadata.
		/// </summary>
		/// <param name="parentNode">The parent node.</param>
		/// <param name="shadow">The shadow to provide metadata for.</param>
		static void DeserializeIndexes(XmlNode parentNode, Shadow shadow)
		{
			// Loop the indexes nodes collection
			Index index;

			// Only "index" elements are taken. Other child nodes, including comments, are skipped.
			foreach (XmlNode node in parentNode.ChildNodes)
				if (node.Name == "index")
				{
					index = null;

					DeserializeIndex(node, ref index);

					if(index != null)
						shadow.Indexes.Add(index);
				}
		}

		/// <summary>
		/// Deserializes the index.
		/// </summary>
		/// <param name="parentNode">The parent node.</param>
		/// <param name="index">The index info object.</param>
		static void DeserializeIndex(XmlNode parentNode, ref Index index)
		{
			// General index validity verification
			if (string.IsNullOrEmpty(parentNode.Attributes["name"].Value))
				throw new SolvorixSerializationException(Messages.ToBeSupplied);

			// The index is created only after the name check passes, so a failed check leaves the
			// caller's index null.
			index = new Index();

			// Load all its attributes
			foreach (XmlAttribute attribute in parentNode.Attributes)
				switch (attribute.Name)
				{
				case "unique":
					index.Unique = bool.Parse(attribute.Value);
					break;
				case "name":
					index.IndexName = attribute.Value;
					break;
				}

			// Read all its columns
			foreach (XmlNode node in parentNode.ChildNodes)
			{
				// Verify that all the columns names are specified
				if (node.Name != "column" || node.Attributes["name"] == null)
					throw new SolvorixSerializationException(Messages.ToBeSupplied);

				// Put the column name in the index info object
				index.Columns.Add(node.Attributes["name"].Value);
			}
		}

		/// <summary>
		/// Deserializes the cache configuration block.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <param name="domain">The domain.</param>
		static void DeserializeCacheConfiguration(
			XmlNode node,
			MetadataStore domain)
		{
			foreach (XmlAttribute attribute in node.Attributes)
				switch (attribute.Name)
				{
				// The cache settings go to the shared context-server cache, so they apply to every
				// domain in the process.
				case "cacheCleanUpInterval":
					Gateway.ContextServer.Cache.HealthingCyclePeriod =
						int.Parse(attribute.Value);
                    break;
				case "isCacheCleanUpActive":
					Gateway.ContextServer.Cache.EnableAutoRefresh =
						bool.Parse(attribute.Value);
					break;
				case "releaseObjectLimit":
					Gateway.ContextServer.Cache.ReleaseObjectLimit =
						int.Parse(attribute.Value);
					break;
				case "refreshTolerance":
					Gateway.ContextServer.Cache.RefreshTolerance =
						int.Parse(attribute.Value);
					break;
				case "listTrackingEnabled":
					// Entity tracking is switched globally on Gateway, in either direction.
					if (bool.Parse(attribute.Value))
						Gateway.EnableEntityTracking();
					else
						Gateway.DisableEntityTracking();
					break;
				}
		}

		/// <summary>
		/// Deserializes the shadow.
		/// </summary>
		/// <param name="parentNode">The parent node.</param>
		/// <param name="domain">The domain.</param>
		/// <returns>A new Shadow instance supporting the metadata information specified in the document object specified</returns>
		public static Shadow DeserializeShadow(XmlNode parentNode, MetadataStore domain)
		{
			/*** Gets entity node attributes ***/
			Shadow shadow = new Shadow();

			// Attributes are all read first and only then validated together, so their order in
			// the element does not matter.
			foreach (XmlAttribute attribute in parentNode.Attributes)
				switch (attribute.Name)
				{
				case "delayRelationLoad":
					shadow.DelayRelationsLoad = bool.Parse(attribute.Value);
					break;
				case "supportsClrSerialization":
					shadow.SupportsClrSerialization = bool.Parse(attribute.Value);
					break;
				case "entityName":
					shadow.EntityName = attribute.Value;
					break;
				case "databaseObjectName":
					shadow.DatabaseObjectName = attribute.Value;
					break;
				}

			// Validates the shadow
			if (string.IsNullOrEmpty(shadow.EntityName) || string.IsNullOrEmpty(shadow.DatabaseObjectName))
				throw new SolvorixSerializationException("The BusinessEntityName and the DatabaseObjectName attributes must be filled.");

			/*** Deserialize the XmlNode entity nodes ***/
			foreach (XmlNode node in parentNode.ChildNodes)
			{
				// Entity children are matched by qualified Name, while the root's children are
				// matched by LocalName. A prefixed element here is therefore skipped.
				switch (node.Name)
				{
				case "uniqueIdentifier":
					// The try block also wraps the missing-attribute exception and any bool.Parse
					// failure. Both surface as the generic message, with the specific one as
					// InnerException.
					try
					{
						// Check if attribute exists if not raise an exception
						if (node.Attributes["identityColumnName"] == null
							|| node.Attributes["identityPropertyName"] == null)
							throw new SolvorixSerializationException(
								string.Format("The entity '{0}' dosen't have a valid unique identifier information. Please verify the configuration file.",
								shadow.EntityName));

						shadow.IdentityColumnName =
							node.Attributes["identityColumnName"].Value;
						shadow.IdentityPropertyName =
							node.Attributes["identityPropertyName"].Value;

						// Both flags are optional. When absent, the Shadow keeps its defaults.
						if (node.Attributes["hasTimestamp"] != null)
							shadow.HasTimestamp = bool.Parse(node.Attributes["hasTimestamp"].Value);

						if (node.Attributes["isPrimaryKeyAnUniqueIdentifier"] != null)
							shadow.KeyIsGuid = bool.Parse(node.Attributes["isPrimaryKeyAnUniqueIdentifier"].Value);
					}
					catch (Exception ex) { throw new SolvorixSerializationException("Error deserializing the unique identifier node.", ex); }
					break;
				case "properties":
				{
					// Deserialize the properties node
					DeserializeProperties(node, shadow);
				}
				break;
				case "relations":
				{
					// Deserialize the relations node
					DeserializeRelations(node, shadow);
				}
				break;
				case "indexes":
				{
					DeserializeIndexes(node, shadow);
				}
				break;
				// The store must exist before DeserializeQueries runs, because that method indexes
				// domain.Queries by EntityName. EntityName is already set, since attributes are
				// read before child elements.
				case "queries":
				{
					// Create the queries database and fill it
					domain.Queries.CreateStore(shadow.EntityName, shadow.DatabaseObjectName);

					// Deserialize the custom queries node
					DeserializeQueries(node, shadow, domain);
				}
				break;
				case "caching":
				{
					// When a caching element is present, lifeTime is required. It is parsed as a
					// TimeSpan: for example "00:00:30" is 30 seconds and "01:00:00" is one hour.
					// Without the element, the Shadow default of 30 seconds stays.
					if (node.Attributes["lifeTime"] == null)
						throw new SolvorixSerializationException();
					shadow.LifeTime = TimeSpan.Parse(node.Attributes["lifeTime"].Value);
				}
				break;
				}
			}

			return shadow;
		}

		/// <summary>
		/// Deserializes the queries.
		/// </summary>
		/// <param name="parentNode">The parent node.</param>
		/// <param name="shadow">The shadow.</param>
		static void DeserializeQueries(
			XmlNode parentNode,
			Shadow shadow,
			MetadataStore domain)
		{
			Query query;

			// Loop into all the queries nodes
			foreach (XmlNode node in parentNode.ChildNodes)
			{
				if (node.LocalName != "query")
					continue;

				query = QuerySerializer.Deserialize(node);

				// Reader queries accumulate. Delete, insert and update each hold a single slot, so
				// the last query of each kind in the file wins. Save queries go to insert or
				// update according to ForUpdate.
				if (query.QueryType == QueryType.Reader)
					domain.Queries[shadow.EntityName].SelectQueries.Add(query as SelectQuery);
				else if (query.QueryType == QueryType.Delete)
					domain.Queries[shadow.EntityName].DeleteCommand = query as DeleteCommand;
				else if (query.QueryType == QueryType.Save && !((SaveCommand)query).ForUpdate)
					domain.Queries[shadow.EntityName].InsertCommand = query as SaveCommand;
				else if (query.QueryType == QueryType.Save && ((SaveCommand)query).ForUpdate)
					domain.Queries[shadow.EntityName].UpdateCommand = query as SaveCommand;

				// A query without a table falls back to the entity's table. The table is set after
				// the query has been registered above.
				if (string.IsNullOrEmpty(query.Table))
				{
					if (string.IsNullOrEmpty(shadow.DatabaseObjectName))
						throw new SolvorixSerializationException();

					query.Table = shadow.DatabaseObjectName;
				}
			}
		}

		/// <summary>
		/// Deserializes the relations.
		/// </summary>
		/// <param name="parentNode">The parent node.</param>
		/// <param name="shadow">The shadow.</param>
		static void DeserializeRelations(
			XmlNode parentNode,
			Shadow shadow)
		{
			// Loop the properties nodes collection
			RelationBase relation;

			// Only "relation" elements are considered. The reset means a relation that produced
			// nothing is not added.
			foreach (XmlNode node in parentNode.ChildNodes)
				if (node.Name == "relation")
				{
					relation = null;

					DeserializeRelation(node, ref relation);

					if(relation != null)
						shadow.Relations.Add(relation);
				}
		}

		/// <summary>
		/// Deserializes the relation.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <param name="relation">The property info to map.</param>
		static void DeserializeRelation(
			XmlNode node,
			ref RelationBase relation)
		{
			if (string.IsNullOrEmpty(node.Attributes["type"].Value))
				throw new SolvorixException();

			// Check for the relation type
			string relationTypeAttribute = node.Attributes["type"].Value;

			// Only the parentChild case breaks out to the shared code below. The list and bridged
			// cases finish inside their own blocks and return. An unknown type returns with
			// relation still null, so DeserializeRelations skips it silently.
			switch(relationTypeAttribute)
			{
			// Parent/Child model
				case parentChildRelationTypeAttributeName:
				{
					relation = new ParentChildRelation();

					// The attribute must exist here, and it must also be non-empty, which is
					// checked after the switch.
					if(node.Attributes["property"] == null)
						throw new SolvorixSerializationException(
							"A parent/child relation requires the 'property' attribute.");
				}
				break;

			// List model
				case "list":
				{
					// Every child node goes to QuerySerializer and only the last result is kept.
					// Because of 'as', a result that is not a SelectQuery leaves SelectQuery null.
					relation = new ListRelation();

					// Read all the relation attributes
					ReadRelationAttributes(node, ref relation);

					// Read the SelectQuery completely
					foreach(XmlNode selectQueryNode in node.ChildNodes)
						((ListRelation) relation).SelectQuery = QuerySerializer.Deserialize(selectQueryNode) as SelectQuery;
				}
				return;

			// Bridged model
				case "bridged":
				{
					relation = new BridgedRelation();

					// Read all the relation attributes
					ReadRelationAttributes(node, ref relation);

					// The bridge is taken positionally as the first child node. XmlNodeList
					// returns null rather than throwing when there are no children, hence the
					// check.
					XmlNode bridgeNode = node.ChildNodes[0];
					if(bridgeNode == null)
						throw new SolvorixSerializationException(
							"A bridged relation require more metadata. Verify the configuration file.");

					// Read bridge...
					foreach (XmlAttribute attribute in bridgeNode.Attributes)
						switch (attribute.Name)
						{
						// BridgedRelationInfo specific tag names
							case "sortExpression":
								((BridgedRelation) relation).SortExpression = attribute.Value;
								break;
							case "bridgeTableName":
								((BridgedRelation) relation).BridgeTableName = attribute.Value;
								break;
							case "childObjectColumnName":
								((BridgedRelation) relation).ChildObjectColumnName = attribute.Value;
								break;
							case "targetTable":
								((BridgedRelation) relation).TargetTable = attribute.Value;
								break;
							case "parentObjectColumnName":
								((BridgedRelation) relation).ParentObjectColumnName = attribute.Value;
								break;
						}

					// RelatedEntitiesType is filled only by the 'relatedEntityType' attribute in
					// ReadRelationAttributes, so a bridged relation must carry that attribute.
					if(relation.RelatedEntitiesType == null)
						throw new SolvorixException();

					// Read the SelectQuery completely
					foreach(XmlNode selectQueryNode in bridgeNode.ChildNodes)
						((BridgedRelation) relation).SelectQuery = QuerySerializer.Deserialize(selectQueryNode) as SelectQuery;
				}
				return;

				default:
					return;
			}

			// Raise an exception if the property node dosen't exists
			if(node.Attributes["property"] != null && string.IsNullOrEmpty(node.Attributes["property"].Value))
				throw new SolvorixSerializationException("A parent/child relation requires the 'property' attribute filled with a value.");

			// Control if the column node are specified
			ParentChildRelation pcriInstance = (ParentChildRelation) relation;
			// The column name defaults to the property name. This assignment runs before the
			// attribute loop, so an explicit 'column' attribute below always overrides it,
			// whatever the attribute order.
			pcriInstance.ColumnName = pcriInstance.PropertyName = node.Attributes["property"].Value;

			// Read all the attributes of the node
			foreach (XmlAttribute attribute in node.Attributes)
				switch (attribute.Name)
				{
					case "name":
						relation.Name = attribute.Value;
						break;
					case "persistent":
						relation.Persistent = bool.Parse(attribute.Value);
						break;

					case "virtual":
						((ParentChildRelation) relation).Virtual = bool.Parse(attribute.Value);
						break;

					case "column":
						((ParentChildRelation) relation).ColumnName = attribute.Value;
						break;
					case "columnName":
						// The old attribute is rejected outright rather than ignored, so stale
						// files fail at load time.
						throw new SolvorixSerializationException("The column name attribute is obsolete.");
				}

			// Read the SelectQuery completely
			foreach (XmlNode selectQueryNode in node.ChildNodes)
			{
				if (selectQueryNode.LocalName != "query") continue;

				// Only query elements are read, and a later one replaces an earlier one.
				relation.SelectQuery = QuerySerializer.Deserialize(selectQueryNode) as SelectQuery;
			}
		}

		/// <summary>
		/// Reads all relation attributes of the relation node.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <param name="relation">The relation.</param>
		static void ReadRelationAttributes(
			XmlNode node,
			ref RelationBase relation)
		{
			// Read all the attributes of the node
			foreach (XmlAttribute attribute in node.Attributes)
				switch (attribute.Name)
				{
					// Relation information properties name
					case "name":
						relation.Name = attribute.Value;
 						break;
					case "persistent":
						relation.Persistent = bool.Parse(attribute.Value);
						break;

					case "property":
						relation.PropertyName = attribute.Value;
						break;
					case "relatedEntityType":
						// Passing true makes Type.GetType throw when the type cannot be resolved,
						// instead of returning null. A name without an assembly part resolves only
						// against the calling assembly and mscorlib.
						relation.RelatedEntitiesType = Type.GetType(attribute.Value, true);
						break;
				}
		}

		/// <summary>
		/// Deserializes the properties block for a given shadow.
		/// </summary>
		/// <param name="parentNode">The parent node.</param>
		/// <param name="shadow">The shadow.</param>
		static void DeserializeProperties(XmlNode parentNode, Shadow shadow)
		{
			// Loop the properties nodes collection
			PropertyMap property;

			// Only "property" elements become property maps. Every other child node is ignored.
			foreach (XmlNode node in parentNode.ChildNodes)
				if (node.Name == "property")
				{
					// Asign the PropertyMap content with the attribute of the property node
					property = new PropertyMap();

					foreach (XmlAttribute attribute in node.Attributes)
						switch (attribute.Name)
						{
						case "name":
							property.PropertyName = attribute.Value;
							break;
						case "column":
							property.ColumnName = attribute.Value;
							break;
						case "friendlyName":
							property.FriendlyName = attribute.Value;
							break;
						case "direct":
							property.Direct = bool.Parse(attribute.Value);
							break;
						case "defaultValue":
							property.DefaultValue = attribute.Value;
							break;
						case "timestamp":
							property.Timestamp = bool.Parse(attribute.Value);
							break;
						case "clrType":
							property.DataType = attribute.Value;
							break;
						case "nullable":
							property.Nullable = bool.Parse(attribute.Value);
							break;
						case "sqlType":
							property.SqlType = attribute.Value;
							break;
						case "clrObject":
							property.ClrObject = bool.Parse(attribute.Value);
							break;
						}

					if (string.IsNullOrEmpty(property.PropertyName))
						throw new SolvorixSerializationException("Null property name detected on deserialization.");

					// For example, name="Title" with no column attribute maps to column "Title".
					if(string.IsNullOrEmpty(property.ColumnName))
						property.ColumnName = property.PropertyName;

					// Deserialize the child properties
					foreach (XmlNode childPropertyNode in node.ChildNodes)
						switch (childPropertyNode.Name)
						{
						// Only the description child is read. Other children are ignored.
						case "description":
							property.Description = childPropertyNode.InnerText;
							break;
						}

					// Add the property to the shadow
					shadow.PropertiesMap.Add(property);
				}
		}
		#endregion

		#region Serialization

		/// <summary>
		/// Serializes the specified (instance of) Domain in its xml represantation saving it to a file.
		/// </summary>
		/// <param name="filename">One valid path to a file to save the the xml represantation of the Domain</param>
		/// <param name="domain">The (instance of) Domain being serialized in its xml represantation</param>
		public static void Serialize(string filename, MetadataStore domain)
		{
			// Create the mapping file
			using (XmlWriter writer = new XmlTextWriter(filename, Encoding.Unicode))
			{
				// Start the xml document
				writer.WriteStartDocument(true);

				// Serializes the domain
				Serialize(writer, domain);

				// Close the xml document
				writer.WriteEndDocument();
			}
		}

		private const string banner = @"
Ixnerix solvorix domain configuration file for
Solvorix Framework 0.75 β

© 2005-2014 Ixnerix Software Sà.r.l.
© 2004-2010 Alex Sample

For more information please visit http://www.framework-vendor.example/solvorix

";

		/// <summary>
		/// Serializes the specified (instance of) Domain in its xml represantation writing it on a text xml document.
		/// </summary>
		/// <param name="writer">A text xml document that will contain the xml represantation of the Domain</param>
		/// <param name="domain">The (instance of) Domain being serialized in its xml represantation</param>
		public static void Serialize(XmlWriter writer, MetadataStore domain)
		{
			// The banner is written before the root element, so it sits in the document prolog as
			// a comment.
			WriteBanner(writer, banner);

			// Write the domain element
			writer.WriteStartElement("domain", Namespace);
			// The query prefix is declared once on the root, so nested query elements can use it
			// without redeclaring it.
			writer.WriteAttributeString("xmlns", QuerySerializer.Prefix, null, QuerySerializer.Namespace);
			writer.WriteAttributeString("xmlVersion", "0.75");

			// Write the domain name if specified
			if (!string.IsNullOrEmpty(domain.Name))
				writer.WriteAttributeString("name", domain.Name);

			// Write the domain description if specified
			if (!string.IsNullOrEmpty(domain.Description))
				writer.WriteElementString("description", domain.Description);

			// Write the connection string if specified
			if (!string.IsNullOrEmpty(domain.ConnectionString))
				writer.WriteElementString("connectionString", domain.ConnectionString);

			// Serialize caching information
			SerializeCacheConfiguration(writer, domain);

			SerializeExceptionReporting(writer);

			// Serializes domain shadows
			SerializeShadows(writer, domain);

			// Ends the domain element
			writer.WriteEndElement();
		}

		/// <summary>
		/// Serializes exception reporting information.
		/// </summary>
		/// <param name="writer">The writer.</param>
		public static void SerializeExceptionReporting(XmlWriter writer)
		{
			// Raw text skips escaping and must already be a well-formed comment.
			writer.WriteRaw(@"
<!-- Please read the Ixnerix Industrie Digitali privacy policy. -->
");
			writer.WriteStartElement("errorReporting");

			// Each attribute is written only when it is set. An absent attribute leaves the static
			// value unchanged when the file is read back.
			if (!string.IsNullOrEmpty(SolvorixException.SignalationEmailAddress))
				writer.WriteAttributeString("signalationEmailAddress", SolvorixException.SignalationEmailAddress);
			if (SolvorixException.SendErrorReport)
				writer.WriteAttributeString("enabled", SolvorixException.SendErrorReport.ToString());

			writer.WriteEndElement();
		}

		/// <summary>
		/// Serializes the cache configuration block.
		/// </summary>
		/// <param name="writer">The writer.</param>
		/// <param name="domain">The domain.</param>
		public static void SerializeCacheConfiguration(XmlWriter writer, MetadataStore domain)
		{
			writer.WriteRaw(@"
<!--
Set here the cache pooling interval (in seconds)
-->
");
			writer.WriteStartElement("caching");
			writer.WriteEndElement();
		}

		/// <summary>
		/// Serializes the domain shadows.
		/// </summary>
		/// <param name="writer">The writer.</param>
		/// <param name="domain">The domain.</param>
		public static void SerializeShadows(XmlWriter writer, MetadataStore domain)
		{
			// Begin the entities node
			writer.WriteStartElement("businessEntities");

			// If any Shadows is defined add a comment to the entities node
			if (domain.Shadows.Count == 0)
				writer.WriteComment("No business entities defined whithin the domain.");
			else // Otherwise
			{
				// Loop the shadows and serialize each one
				foreach (Shadow entityShadow in domain.Shadows.Values)
					SerializeShadow(writer, entityShadow, domain);
			}

			// Ends the entities node
			writer.WriteEndElement();
		}

		/// <summary>
		/// Serializes the shadow.
		/// </summary>
		/// <param name="writer">The writer.</param>
		/// <param name="shadow">The shadow.</param>
		/// <param name="domain"></param>
		public static void SerializeShadow(
			XmlWriter writer,
			Shadow shadow,
			MetadataStore domain)
		{
			// Validates the shadow
			if(string.IsNullOrEmpty(shadow.EntityName)
				|| string.IsNullOrEmpty(shadow.DatabaseObjectName))
				throw new SolvorixSerializationException();
			// Writing requires the same identity attributes that reading demands. Without this
			// check, the file could not be loaded back.
			if (string.IsNullOrEmpty(shadow.IdentityColumnName)
				|| string.IsNullOrEmpty(shadow.IdentityPropertyName))
				throw new SolvorixSerializationException();

			// XmlWriter.WriteComment throws ArgumentException if the text contains "--" or ends
			// with "-", so an entity name must avoid both.
			writer.WriteComment("Configuration section for business entity: " + shadow.EntityName);

			// Begin the entity node
			writer.WriteStartElement("entity");
			writer.WriteAttributeString("entityName", shadow.EntityName);
			writer.WriteAttributeString("databaseObjectName", shadow.DatabaseObjectName);

			// Unique identifier node
			writer.WriteStartElement("uniqueIdentifier");
			writer.WriteAttributeString("identityColumnName", shadow.IdentityColumnName);
			writer.WriteAttributeString("identityPropertyName", shadow.IdentityPropertyName);
			if(shadow.HasTimestamp)
				writer.WriteAttributeString("hasTimestamp", shadow.HasTimestamp.ToString());
			if(shadow.KeyIsGuid)
				writer.WriteAttributeString("isPrimaryKeyAnUniqueIdentifier", shadow.KeyIsGuid.ToString());
			writer.WriteEndElement();

			// Caching node
			writer.WriteStartElement("caching");
			// LifeTime is always written, for example "00:00:30" for the default. TimeSpan.Parse
			// reads this format back.
			writer.WriteAttributeString("lifeTime", shadow.LifeTime.ToString());
			writer.WriteEndElement();

			// Serialize properties
			SerializeProperties(writer, shadow.PropertiesMap);

			// Serialize relations, if exists
			SerializeRelations(writer, shadow.Relations);

			// Serialize indexes, if exists
			SerializeIndexes(writer, shadow.Indexes);

			// Serialize all custom queries
			SerializeQueries(writer, domain.Queries[shadow.EntityName]);

			// End the entity node
			writer.WriteEndElement();
		}

		/// <summary>
		/// Serializes the queries.
		/// </summary>
		/// <param name="writer">The writer.</param>
		/// <param name="queryStore">The query bag.</param>
		public static void SerializeQueries(XmlWriter writer, QueryBag queryStore)
		{
			writer.WriteStartElement("queries");

			// Write default select queries
			writer.WriteComment("Select commands");

			foreach(SelectQuery select in queryStore.SelectQueries)
				QuerySerializer.Serialize(writer, select);

			// Write insert, delete and update queries
			writer.WriteComment("Insert, delete and update commands");
			// The reader routes queries by QueryType, not by position, so the order of these three
			// does not matter on load.
			QuerySerializer.Serialize(writer, queryStore.DeleteCommand);
			QuerySerializer.Serialize(writer, queryStore.InsertCommand);
			QuerySerializer.Serialize(writer, queryStore.UpdateCommand);

			writer.WriteEndElement();
		}

		/// <summary>
		/// Serializes the relations.
		/// </summary>
		/// <param name="writer">A text xml document that will contain the xml represantation of the relation</param>
		/// <param name="relations">The collection of relations being serialized in its xml represantation</param>
		internal static void SerializeRelations(XmlWriter writer, RelationsBag relations)
		{
			// With no relations, no element is written. The reader treats a missing relations
			// element as none.
			if(relations.Count == 0)
				return;

			writer.WriteStartElement("relations");

			foreach(RelationBase relation in relations)
			{
				writer.WriteStartElement("relation");

				if (!string.IsNullOrEmpty(relation.Name))
					writer.WriteAttributeString("name", relation.Name);
				writer.WriteAttributeString("persistent", relation.Persistent.ToString());
				// The property attribute is always written, because a parentChild relation cannot
				// be read back without it.
				writer.WriteAttributeString("property", relation.PropertyName);

				// Write namespace-qualified name of the related entity with its assembly, which the
				// reader's Type.GetType needs for a type outside this assembly
				if (relation.RelatedEntitiesType != null)
					writer.WriteAttributeString("relatedEntityType", relation.RelatedEntitiesType.FullName + ", " + relation.RelatedEntitiesType.Assembly.GetName().Name);

				switch(relation.RelationType)
				{
				// 'virtual' is written only when true. On reading, an absent attribute leaves the
				// default false.
				case RelationType.OneToOne: // 'parent/child' node
					writer.WriteAttributeString("type", parentChildRelationTypeAttributeName);
					// The column holding the parent's key; the reader otherwise takes the property name.
					writer.WriteAttributeString("column", ((ParentChildRelation) relation).ColumnName);

					if(((ParentChildRelation) relation).Virtual)
						writer.WriteAttributeString("virtual", ((ParentChildRelation) relation).Virtual.ToString());
					break;

				case RelationType.OneToMany: // 'list' node
					writer.WriteAttributeString("type", "list");
					break;

				// The reader takes the relation's first child node as the bridge, so the bridge
				// element must stay the first thing written inside the relation.
				case RelationType.Bridged: // 'bridged' node
					writer.WriteAttributeString("type", "bridged");

					// Start the bridge node
					writer.WriteStartElement("bridge");
					writer.WriteAttributeString("childObjectColumnName",
						((BridgedRelation) relation).ChildObjectColumnName);
					writer.WriteAttributeString("bridgeTableName",
						((BridgedRelation) relation).BridgeTableName);
					writer.WriteAttributeString("parentObjectColumnName",
						((BridgedRelation) relation).ParentObjectColumnName);

					// The reader takes a bridged relation's select query from inside the bridge node
					if(relation.SelectQuery != null)
						QuerySerializer.Serialize(writer, relation.SelectQuery);

					// End the bridge node
					writer.WriteEndElement();
					break;
				}

				// Serializes the select query (a bridged relation's is in its bridge node)
				if(relation.SelectQuery != null && relation.RelationType != RelationType.Bridged)
					QuerySerializer.Serialize(writer, relation.SelectQuery);

				// End the relation element
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Serializes the indexes.
		/// </summary>
		/// <param name="writer">A text xml document that will contain the xml represantation of the indexes</param>
		/// <param name="indexes">The indexes of the shadow</param>
		internal static void SerializeIndexes(XmlWriter writer, List<Index> indexes)
		{
			// With no indexes, no element is written, as the reader treats a missing one as none.
			if(indexes.Count == 0)
				return;

			writer.WriteStartElement("indexes");

			foreach(Index index in indexes)
			{
				writer.WriteStartElement("index");
				writer.WriteAttributeString("name", index.IndexName);
				if(index.Unique)
					writer.WriteAttributeString("unique", index.Unique.ToString());

				foreach(string column in index.Columns)
				{
					writer.WriteStartElement("column");
					writer.WriteAttributeString("name", column);
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Serializes the properties.
		/// </summary>
		/// <param name="writer">A text xml document that will contain the xml represantation of the Property Map</param>
		/// <param name="propertiesMap">The (instance of) Property Map being serialized in its xml represantation</param>
		public static void SerializeProperties(XmlWriter writer, PropertyMapCollection propertiesMap)
		{
			// Begin properties node
			writer.WriteStartElement("properties");

			foreach(PropertyMap propertyMap in propertiesMap)
			{
				// Begin property node
				writer.WriteStartElement("property");

				// Write 'name' & 'column' attributes of the property element
				writer.WriteAttributeString("name", propertyMap.PropertyName);
				// The column is always written, even when it equals the property name, which the
				// reader would default to anyway.
				writer.WriteAttributeString("column", propertyMap.ColumnName);

				// Write 'direct' attribute of the property element
				if(propertyMap.Direct)
					writer.WriteAttributeString("direct",
											  propertyMap.Direct.ToString());

				if(!string.IsNullOrEmpty(propertyMap.FriendlyName))
					writer.WriteAttributeString("friendlyName", propertyMap.FriendlyName);

				// Boolean flags are written only when true, which keeps the file short.
				if(propertyMap.Timestamp)
					writer.WriteAttributeString("timestamp", propertyMap.Timestamp.ToString());

				if(propertyMap.Nullable)
					writer.WriteAttributeString("nullable", propertyMap.Nullable.ToString());

				if(!string.IsNullOrEmpty(propertyMap.SqlType))
					writer.WriteAttributeString("sqlType", propertyMap.SqlType);

				if(!string.IsNullOrEmpty(propertyMap.DataType))
					writer.WriteAttributeString("clrType", propertyMap.DataType);

				if(propertyMap.DefaultValue != null)
					writer.WriteAttributeString("defaultValue", propertyMap.DefaultValue.ToString());

				if(propertyMap.ClrObject)
					writer.WriteAttributeString("clrObject", propertyMap.ClrObject.ToString());

				// Write 'text' children elements of the property element
				if(!string.IsNullOrEmpty(propertyMap.Description))
					writer.WriteElementString("description", propertyMap.Description);

				// End property node
				writer.WriteEndElement();
			}

			// End properties node
			writer.WriteEndElement();
		}
		#endregion

		#region Helpful methods

		/// <summary>
		/// Writes the banner.
		/// </summary>
		/// <param name="writer">The writer.</param>
		/// <param name="text">The text.</param>
		/// <param name="args">The args.</param>
		public static void WriteBanner(XmlWriter writer, string text, params object[] args)
		{
			// The text is wrapped in comment markers before formatting, so it lands in the output
			// as an XML comment.
			text = @"
<!-- " + text + @" -->
";

			// The text passes through string.Format even when args is empty, so a stray brace in
			// it throws FormatException. WriteRaw does no escaping, so the text must not contain
			// "--".
			writer.WriteRaw(string.Format(text, args));
		}
		#endregion
	}
}
