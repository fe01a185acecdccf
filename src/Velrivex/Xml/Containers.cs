namespace Velrivex.Containers { }
