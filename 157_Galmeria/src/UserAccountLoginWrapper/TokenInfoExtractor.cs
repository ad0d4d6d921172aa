using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Claims;

namespace Galmeria.UserAccountLoginWrapper;

public class TokenInfoExtractor : ITokenInfoExtractor
{
    /// <summary>
    /// Parses the token value as a JWT and fills the user details from its claims. Any claim that
    /// is missing comes back as an empty string.
    /// </summary>
    public LoggedUserDetails GetLoggedUserDetails(Token token)
    {
        if (token == null) throw new ArgumentNullException(nameof(token));

        var securityToken = new JwtSecurityToken(token.Value);
        var username = TryGetClaim(securityToken.Claims, "emails");
        var email = TryGetClaim(securityToken.Claims, "name");
        var userRegion = TryGetClaim(securityToken.Claims, "extension_user_region");
        var userCountry = TryGetClaim(securityToken.Claims, "extension_user_country");
        var oid = TryGetClaim(securityToken.Claims, "oid");
        
        var roleClaim = TryGetClaim(securityToken.Claims, "extension_ra_role");
        // The role counts as HCP only if IsHcpRoleAssigned matches.
        var isUserAssignedWithHcpRole = roleClaim != null && IsHcpRoleAssigned(roleClaim);

        return new LoggedUserDetails(username, email, isUserAssignedWithHcpRole, userRegion, userCountry, oid);
    }
    
    public AuthenticationHeaderValue CreateHeader(Token token)
    {
        return new AuthenticationHeaderValue("Bearer", token.Value);
    }

    private static string TryGetClaim(IEnumerable<Claim> claims, string claimName)
    {
        var value = claims.FirstOrDefault(x => x.Type == claimName);

        // An absent claim yields string.Empty, not null.
        return value?.Value ?? string.Empty;
    }

    private static bool IsHcpRoleAssigned(string claimValue)
    {
        // Matches HCP quoted with single or double quotes anywhere in the value, or a value that
        // is exactly hcp in any case. For example, ['hcp','admin'] matches, but hcpx does not.
        return claimValue.ToUpperInvariant().Contains("'HCP'") ||
               claimValue.ToUpperInvariant().Contains("\"HCP\"") ||
               claimValue.Equals("hcp", StringComparison.CurrentCultureIgnoreCase);
    }
}
