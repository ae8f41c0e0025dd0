# Grants a user (an application pool identity) a right on the private key of an installed certificate.
# CertificateMmcHelper fills in @UserName@, @Permission@ (FullControl or Read), @Location@ (the store,
# e.g. \LocalMachine\My) and @Thumprint@, runs the script with -EncodedCommand and reads the exit code.
$ErrorActionPreference = 'Stop'
$userName = @UserName@
$permission = @Permission@
$cert = Get-Item -Path ('Cert:' + @Location@ + '\' + @Thumprint@)
$rsa = [System.Security.Cryptography.X509Certificates.RSACertificateExtensions]::GetRSAPrivateKey($cert)
if ($rsa -is [System.Security.Cryptography.RSACng]) { $keyName = $rsa.Key.UniqueName }
else { $keyName = $cert.PrivateKey.CspKeyContainerInfo.UniqueKeyContainerName }
$keyPath = Join-Path $env:ProgramData ('Microsoft\Crypto\RSA\MachineKeys\' + $keyName)
if (-not (Test-Path $keyPath)) { $keyPath = Join-Path $env:ProgramData ('Microsoft\Crypto\Keys\' + $keyName) }
$acl = Get-Acl -Path $keyPath
$rule = New-Object System.Security.AccessControl.FileSystemAccessRule($userName, $permission, 'Allow')
$acl.AddAccessRule($rule)
Set-Acl -Path $keyPath -AclObject $acl
exit 0
