/*
 * An authentication request for a host, with the methods it offers.
 */
using System;
using System.Collections.Generic;

namespace BelnoZo.Business.Saml
{
    public delegate void AuthenticationRequested(object sender, Uri host, IEnumerable<string> authMethods);
}
