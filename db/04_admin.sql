-- Учётная запись администратора: admin, начальный пароль admin (хеш PasswordHasher, формат Identity 2).
-- Другой пароль: ADMIN_PASSWORD=... bash run/web.sh start (README, "Start").
INSERT INTO `AspNetUsers` (`Id`, `EmailConfirmed`, `PasswordHash`, `SecurityStamp`, `PhoneNumberConfirmed`, `TwoFactorEnabled`,
    `LockoutEnabled`, `AccessFailedCount`, `UserName`)
VALUES ('d410b9e3-a6d3-4af3-ab65-5ec0c34e1440', 0, 'AJORh3EjEsP5tQhlcQ5FGbhORX0pRnK2aFT5tJjltW7jvPxP0PbeOlSiAFkZEREWDw==',
    'cfc04799-1c12-42e3-84cd-bdd3bc4c8085', 0, 0, 0, 0, 'admin');

INSERT INTO `AspNetUserRoles` (`UserId`, `RoleId`)
SELECT 'd410b9e3-a6d3-4af3-ab65-5ec0c34e1440', `Id` FROM `AspNetRoles` WHERE `Name` = 'Administrator';
