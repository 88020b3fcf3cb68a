// Stand-in for a Keycloak realm, which is a sign-in service outside this repository. It serves one
// realm under /realms/<name> with only what the portal's OpenID Connect and JWT bearer handlers
// call: discovery, the signing keys, the authorization, token and end-session endpoints. Users
// sign in without a password; the realm's client and users come from appsettings.json.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

var builder = WebApplication.CreateBuilder(args);
var realm = builder.Configuration.GetSection("Realm").Get<Realm>()!;
var app = builder.Build();

var key = new RsaSecurityKey(RSA.Create(2048)) { KeyId = Guid.NewGuid().ToString("N") };
var credentials = new SigningCredentials(key, SecurityAlgorithms.RsaSha256);
var codes = new ConcurrentDictionary<string, AuthorizationCode>();
var basePath = $"/realms/{realm.Name}";
string Issuer(HttpRequest request) => $"{request.Scheme}://{request.Host}{basePath}";

app.MapGet(basePath + "/.well-known/openid-configuration", (HttpRequest request) =>
{
    var issuer = Issuer(request);
    return Results.Json(new Dictionary<string, object>
    {
        ["issuer"] = issuer,
        ["authorization_endpoint"] = issuer + "/protocol/openid-connect/auth",
        ["token_endpoint"] = issuer + "/protocol/openid-connect/token",
        ["end_session_endpoint"] = issuer + "/protocol/openid-connect/logout",
        ["jwks_uri"] = issuer + "/protocol/openid-connect/certs",
        ["response_types_supported"] = new[] { "code" },
        ["grant_types_supported"] = new[] { "authorization_code", "password" },
        ["subject_types_supported"] = new[] { "public" },
        ["id_token_signing_alg_values_supported"] = new[] { SecurityAlgorithms.RsaSha256 },
    });
});

app.MapGet(basePath + "/protocol/openid-connect/certs", () =>
{
    var p = key.Rsa.ExportParameters(false);
    return Results.Json(new
    {
        keys = new[]
        {
            new { kty = "RSA", use = "sig", alg = SecurityAlgorithms.RsaSha256, kid = key.KeyId,
                  n = Base64UrlEncoder.Encode(p.Modulus), e = Base64UrlEncoder.Encode(p.Exponent) },
        },
    });
});

app.MapGet(basePath + "/protocol/openid-connect/auth", (HttpRequest request) =>
{
    var q = request.Query;
    if (q["client_id"] != realm.Client.ClientId || string.IsNullOrEmpty(q["redirect_uri"]))
        return Results.BadRequest(new { error = "invalid_client" });
    var hint = q["login_hint"].ToString();
    var user = hint.Length > 0 ? realm.Users.FirstOrDefault(u => u.Username == hint) : realm.Users.FirstOrDefault();
    if (user is null) return Results.BadRequest(new { error = "unknown_user" });

    var code = Base64UrlEncoder.Encode(RandomNumberGenerator.GetBytes(32));
    codes[code] = new AuthorizationCode(realm.Client.ClientId, user, q["nonce"], q["redirect_uri"]!, q["code_challenge"]);
    var target = QueryString.Create(new Dictionary<string, string?> { ["code"] = code, ["state"] = q["state"] });
    return Results.Redirect(q["redirect_uri"] + target);
});

app.MapPost(basePath + "/protocol/openid-connect/token", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    if (form["client_id"] != realm.Client.ClientId || form["client_secret"] != realm.Client.ClientSecret)
        return Results.Json(new { error = "invalid_client" }, statusCode: StatusCodes.Status401Unauthorized);

    RealmUser? user;
    string? nonce = null;
    switch (form["grant_type"].ToString())
    {
        case "authorization_code":
            if (!codes.TryRemove(form["code"].ToString(), out var code) || code.ClientId != form["client_id"]
                || code.RedirectUri != form["redirect_uri"]
                || (code.CodeChallenge is not null && code.CodeChallenge != Base64UrlEncoder.Encode(
                    SHA256.HashData(System.Text.Encoding.ASCII.GetBytes(form["code_verifier"].ToString())))))
                return Results.BadRequest(new { error = "invalid_grant" });
            (user, nonce) = (code.User, code.Nonce);
            break;
        case "password":
            user = realm.Users.FirstOrDefault(u => u.Username == form["username"]);
            if (user is null) return Results.BadRequest(new { error = "invalid_grant" });
            break;
        default:
            return Results.BadRequest(new { error = "unsupported_grant_type" });
    }

    var lifetime = TimeSpan.FromMinutes(5);
    string Token(string? tokenNonce)
    {
        var claims = new Dictionary<string, object>
        {
            ["sub"] = user.Sub,
            ["email"] = user.Email,
            ["preferred_username"] = user.Username,
            ["org_id"] = user.OrgId,
            ["realm_roles"] = user.Roles,
        };
        if (tokenNonce is not null) claims["nonce"] = tokenNonce;
        return new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
        {
            Issuer = Issuer(request),
            Audience = realm.Client.ClientId,
            Claims = claims,
            IssuedAt = DateTime.UtcNow,
            Expires = DateTime.UtcNow + lifetime,
            SigningCredentials = credentials,
        });
    }

    return Results.Json(new
    {
        access_token = Token(null),
        id_token = Token(nonce),
        token_type = "Bearer",
        expires_in = (int)lifetime.TotalSeconds,
    });
});

app.MapGet(basePath + "/protocol/openid-connect/logout", (HttpRequest request) =>
    Results.Redirect(request.Query["post_logout_redirect_uri"]
        + QueryString.Create("state", request.Query["state"].ToString())));

app.Run();

sealed record Realm(string Name, RealmClient Client, List<RealmUser> Users);

sealed record RealmClient(string ClientId, string ClientSecret);

sealed record RealmUser(string Username, string Sub, string Email, string OrgId, string[] Roles);

sealed record AuthorizationCode(string ClientId, RealmUser User, string? Nonce, string RedirectUri, string? CodeChallenge);
