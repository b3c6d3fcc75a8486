/* Stand-in for the native CGalaxy sign-in library: keeps one signed-in player in memory. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

static char *client_id;
static char *client_secret;
static char *user_name;

static char *copy(const char *s)
{
	size_t n = strlen(s) + 1;
	char *c = malloc(n);
	memcpy(c, s, n);
	return c;
}

static void sign_out(void)
{
	free(user_name);
	user_name = NULL;
}

void Init(const char *clientID, const char *secretID, int throwExceptions)
{
	(void)throwExceptions;
	free(client_id);
	free(client_secret);
	client_id = copy(clientID ? clientID : "");
	client_secret = copy(secretID ? secretID : "");
}

/* A bool return is read as a 4-byte BOOL. */
int32_t ProcessData(void)
{
	return 1;
}

/* No credentials: nobody is signed in. */
void SignIn(void)
{
	sign_out();
}

void SignInPassword(const char *login, const char *password)
{
	(void)password;
	sign_out();
	if (client_id && login && *login)
		user_name = copy(login);
}

int32_t SignedIn(void)
{
	return user_name != NULL;
}

/* A number derived from the login (FNV-1a), 0 when signed out. */
uint64_t GetUserId(void)
{
	uint64_t h = 14695981039346656037ULL;
	const unsigned char *p;
	if (!user_name)
		return 0;
	for (p = (const unsigned char *)user_name; *p; p++)
		h = (h ^ *p) * 1099511628211ULL;
	return h;
}

/* The marshaler frees the returned string with CoTaskMemFree, which is free() here. */
char *GetUserName(void)
{
	return copy(user_name ? user_name : "");
}

void Shutdown(void)
{
	sign_out();
}
