/*
 * Rewrites the WSDL that a WCF endpoint exports, so that schemas reached through XSD imports are
 * placed inline in each document's types section instead of being referenced. It also clears the
 * extensions at document and binding level. It renames the tns prefix in each pulled-in schema to
 * tns0, tns1 and so on, using one counter for all documents so merged schemas never reuse a
 * prefix. Being a BehaviorExtensionElement, it can be named in configuration, with CreateBehavior
 * supplying the endpoint behavior. The endpoint behavior methods themselves do nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Web.Services.Description;
using System.Xml.Schema;
using System.Xml.Serialization;
using ServiceDescription = System.Web.Services.Description.ServiceDescription;

namespace TelneLor.Server.RoleCentralServer.Services.Implementation
{
    public class InlineXsdInWsdlBehavior : BehaviorExtensionElement, IWsdlExportExtension, IEndpointBehavior
    {
        public void ExportContract(WsdlExporter exporter, WsdlContractConversionContext context) { }

        public void ExportEndpoint(WsdlExporter exporter, WsdlEndpointConversionContext context)
        {
            var schemaSet = exporter.GeneratedXmlSchemas;
            // Shared across documents, so prefixes stay unique even when several documents are
            // rewritten in one export.
            int tnsCount = 0;
            foreach (ServiceDescription wsdl in exporter.GeneratedWsdlDocuments)
            {
                RemoveUnsupportedExtensions(wsdl);

                List<XmlSchema> importsList = new List<XmlSchema>();
                foreach (XmlSchema schema in wsdl.Types.Schemas)
                {
                    AddImportedSchemas(schema, schemaSet, importsList, ref tnsCount);
                }

                // A document whose schemas import nothing keeps its original schemas untouched.
                if (importsList.Count == 0)
                    continue;

                // The top-level schemas are dropped, and only the collected imported schemas are
                // added back.
                wsdl.Types.Schemas.Clear();
                foreach (XmlSchema schema in importsList)
                {
                    RemoveXsdImports(schema);
                    wsdl.Types.Schemas.Add(schema);
                }
            }
        }

        private void AddImportedSchemas(XmlSchema schema, XmlSchemaSet schemaSet, List<XmlSchema> importsList, ref int tnsCount)
        {
            foreach (XmlSchemaImport import in schema.Includes)
            {
                ICollection includedSchemas = schemaSet.Schemas(import.Namespace);
                foreach (XmlSchema includedSchema in includedSchemas)
                {
                    // Skipping schemas that were already collected keeps the list free of
                    // duplicates and ends the recursion when schemas import each other.
                    if (!importsList.Contains(includedSchema))
                    {
                        var namespaces = new XmlSerializerNamespaces();
                        foreach (var ns in includedSchema.Namespaces.ToArray())
                        {
                            // For example, two collected schemas that each declare tns become tns0
                            // and tns1, while every other prefix keeps its name.
                            string prefix = ns.Name == "tns" ? String.Format("tns{0}", tnsCount++) : ns.Name;
                            namespaces.Add(prefix, ns.Namespace);                            
                        }
                        // Replaces the namespace declarations on the schema object itself, so the
                        // renamed prefixes also show up in the exporter's schema set.
                        includedSchema.Namespaces = namespaces;

                        importsList.Add(includedSchema);
                        // Recursing right after adding collects schemas depth-first, with each
                        // schema listed before the schemas it imports.
                        AddImportedSchemas(includedSchema, schemaSet, importsList, ref tnsCount);
                    }
                }
            }
        }

        private void RemoveXsdImports(XmlSchema schema)
        {
            for (int i = 0; i < schema.Includes.Count; i++)
            {
                if (schema.Includes[i] is XmlSchemaImport)
                    schema.Includes.RemoveAt(i--);
            }
        }

        private void RemoveUnsupportedExtensions(ServiceDescription wsdl)
        {
            wsdl.Extensions.Clear();
            foreach (Binding binding in wsdl.Bindings)
            {
                binding.Extensions.Clear();
            }
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, System.ServiceModel.Channels.BindingParameterCollection bindingParameters) { }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher dispatcher) { }

        public void Validate(ServiceEndpoint endpoint) { }

        public override Type BehaviorType { get { return typeof(InlineXsdInWsdlBehavior); } }

        protected override object CreateBehavior()
        {
            return new InlineXsdInWsdlBehavior();
        }
    }
}
