// Stand-in for CSLA .NET's Csla.Rules.CommonRules namespace: written from this product's callers; not the library's code.
// The product imports this namespace but calls none of its rules, so it holds no public type.
namespace Csla.Rules.CommonRules
{
    internal static class NamespaceAnchor
    {
    }
}
