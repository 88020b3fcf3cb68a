-- Identity schema: users, roles and groups of each org.
CREATE SCHEMA IF NOT EXISTS core;

CREATE TABLE core.users (
    user_id       uuid PRIMARY KEY DEFAULT gen_random_uuid(),
    org_id        uuid NOT NULL,
    external_id   text NOT NULL,
    email         text NOT NULL,
    display_name  text NOT NULL,
    is_active     boolean NOT NULL DEFAULT true,
    created_at    timestamptz NOT NULL DEFAULT now(),
    updated_at    timestamptz NOT NULL DEFAULT now(),
    last_login_at timestamptz
);

CREATE TABLE core.role_definitions (
    role_id     uuid PRIMARY KEY DEFAULT gen_random_uuid(),
    org_id      uuid,
    name        text NOT NULL,
    is_built_in boolean NOT NULL DEFAULT false
);

CREATE TABLE core.role_assignments (
    user_id uuid NOT NULL REFERENCES core.users (user_id),
    org_id  uuid NOT NULL,
    role_id uuid NOT NULL REFERENCES core.role_definitions (role_id),
    PRIMARY KEY (user_id, role_id)
);

CREATE TABLE core.groups (
    group_id           uuid PRIMARY KEY DEFAULT gen_random_uuid(),
    org_id             uuid NOT NULL,
    name               text NOT NULL,
    description        text,
    source             text NOT NULL DEFAULT 'local',
    external_group_id  text,
    created_by_user_id uuid REFERENCES core.users (user_id),
    created_at         timestamptz NOT NULL DEFAULT now(),
    updated_at         timestamptz NOT NULL DEFAULT now(),
    last_synced_at     timestamptz,
    UNIQUE (org_id, name)
);

CREATE TABLE core.group_members (
    group_id uuid NOT NULL REFERENCES core.groups (group_id) ON DELETE CASCADE,
    org_id   uuid NOT NULL,
    user_id  uuid NOT NULL REFERENCES core.users (user_id),
    added_by text NOT NULL,
    added_at timestamptz NOT NULL DEFAULT now(),
    UNIQUE (group_id, user_id)
);

CREATE TABLE core.group_role_mappings (
    mapping_id uuid PRIMARY KEY DEFAULT gen_random_uuid(),
    group_id   uuid NOT NULL REFERENCES core.groups (group_id),
    org_id     uuid NOT NULL,
    role_id    uuid NOT NULL REFERENCES core.role_definitions (role_id),
    scope      text,
    UNIQUE (group_id, role_id, scope)
);

INSERT INTO core.role_definitions (role_id, org_id, name, is_built_in) VALUES
    ('00000000-0000-0000-0000-0000000000a1', NULL, 'platform-admin', true),
    ('00000000-0000-0000-0000-0000000000a2', NULL, 'viewer', true);
