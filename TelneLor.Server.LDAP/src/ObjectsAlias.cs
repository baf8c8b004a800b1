// The drivers and the provider name the directory object types as Objects.LDAPObject<T> and
// Objects.PropertyBindable<T>; those types are declared in this assembly's TelneLor.Server.LDAP
// namespace (LDAP.cs), which this alias names.
global using Objects = TelneLor.Server.LDAP;
