-- The Reports Manager's tables. The same script makes a new database and upgrades an older one.
CREATE TABLE IF NOT EXISTS database_info (
	id int PRIMARY KEY,
	version int NOT NULL,
	is_hosted boolean NOT NULL DEFAULT false
);

CREATE TABLE IF NOT EXISTS users (
	user_id serial PRIMARY KEY,
	login_id text NOT NULL UNIQUE,
	windows_id text UNIQUE,
	-- SHA-256 of the password in lower-case hex
	password_hash text,
	use_windows_auth boolean NOT NULL DEFAULT false,
	is_active boolean NOT NULL DEFAULT true,
	culture_info text NOT NULL DEFAULT ''
);

CREATE TABLE IF NOT EXISTS user_logins (
	login_time timestamp NOT NULL DEFAULT now(),
	user_id int NOT NULL,
	product int NOT NULL,
	result int NOT NULL,
	login_id text,
	message text
);

INSERT INTO database_info (id, version) VALUES (1, 14100)
	ON CONFLICT (id) DO UPDATE SET version = 14100;
