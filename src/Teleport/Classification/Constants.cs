/*
 * Holds the process-wide state that classification code reads: two counters and two settings flags
 * with public setters, lists of name fragments and program names, audio plugin websites and
 * vendors, and two file paths under the user's application-data folder. Everything is static, so a
 * change made through a setter is seen by every caller for the life of the process, and nothing
 * here synchronizes access. The arrays are readonly references, but their elements can still be
 * reassigned. Natives compares program names against Common with exact, case-sensitive matching.
 */
using System;
using System.IO;

namespace Teleport.Classification
{
    /// <summary>
    /// Static, so every member is initialized once, when the type is first used; the two paths are
    /// computed at that moment and are not recomputed afterwards.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// Both counters start at zero and are plain auto-properties, so increments from concurrent
        /// tasks can be lost unless callers synchronize; nothing here ties CurrentCompat to
        /// CurrentTotal or keeps it at or below it.
        /// </summary>
        internal static int CurrentCompat { get; set; } = 0;
        internal static int CurrentTotal { get; set; } = 0;

        // Configurations
        internal static bool UseCached { get; set; } = false;
        /// <summary>
        /// Like UseCached, this defaults to false and changes only when some caller sets it; this
        /// class never reads either flag itself.
        /// </summary>
        internal static bool SlowConnection { get; set; } = false;

        /// <summary>
        /// Entries mix case, so both ".NET" and ".net" are listed. Some entries are contained in
        /// others, such as "Windows" inside "Windows Subsystem for Linux" and "Smart Backup" inside
        /// "Smart Backup (x64)", so under substring matching the longer entries add nothing. Order
        /// carries no meaning for a membership test.
        /// </summary>
        internal static readonly string[] ExcludedFromInitialSearch = [
            "Windows Subsystem for Linux",
            ".NET",
            "Microsoft",
            "NVIDIA",
            "vs_",
            "Tutorial",
            "Bonjour",
            "Npcap",
            "UCRT64",
            "Realtek",
            "Lenovo",
            ".net",
            "OpenAL",
            "Click-to-Run",
            "OnecoreUAP",
            "ENE_",
            "ENE Video Capture Box HAL",
            "Utility Scripts",
            "Add to Path",
            "Executables (64-bit)",
            "Audio Driver",
            "Universal CRT Tools",
            "Smart Backup",
            "VS JIT Debugger",
            "NvModule",
            "WD P40 Game",
            "DiagnosticsHub_",
            "RGB",
            "_Product",
            "_collection",
            "IntelliTrace",
            "External Package",
            "Powershell Prompt",
            "Debugging Common",
            "Windows",
            "Intel",
            "Universal CRT",
            "Redistributable",
            "WinRT Intellisense",
            "chipset",
            "SMBus Driver",
            "WPTx64",
            "General MIDI DLS",
            "WPTx64 (DesktopEditions)",
            "Integration Services",
            "Kits Configuration Installer",
            "SDK ARM Additions",
            "vcpp_crt.redist.clickonce",
            "VS Immersive Activate Helper",
            "Universal General MIDI DLS Extension SDK",
            "Driver",
            "SSMS",
            "StartAllBack",
            "Smart Backup (x64)",
            "Post Install Tasks",
            "WinAppDeploy",
            "ASIO",
            "MSI Development Tools",
            "Command Prompt",
            "Control Panel",
            "Uninstall",
            "License",
            "History",
            "Readme",
            "On-Screen Keyboard",
            "Magnifier",
            "ESET Online Scanner",
            "Bash (env)",
            "Standard Library",
            "Private Browsing",
            "Module Docs",
            "MinGW32",
            "MinGW64",
            "MinGW",
            "Git Bash",
            "MSYS2",
            "Debuggers and Tools",
            "Tools for Visual Studio",
            "IIS 10.0 Express",
            "IIS Express Application",
            "Visual C++",
            "Visual Studio Build Tools",
            "Aspire.Hosting",
            "Aspire.Dashboard",
            "Aspire.ProjectTemplates",
            "PowerToys x64",
            ".exe"
        ];

        /// <summary>
        /// All entries are lowercase, unlike ExcludedFromInitialSearch, so input compared against
        /// them needs lowercasing first unless the comparison ignores case.
        /// </summary>
        internal static readonly string[] Exceptions = [
            "microsoft office",
            "onenote",
            "365",
            "language pack",
            "qt"
        ];

        /// <summary>
        /// Natives.IsCommonPackage tests membership with an exact, case-sensitive Contains, so
        /// "NGINX", "Nginx" and "nginx" each need their own entry, and "Google Chrome" matches
        /// while "google chrome" does not. Repeated entries such as "Docker" or "Kafka" are
        /// harmless for that test, since Contains stops at the first hit.
        /// </summary>
        internal static readonly string[] Common = ["Go", "VLC", "Mozilla Firefox", "Ruby", "Google Chrome", "LibreOffice", "GIMP", "Git", "Python", "Node.js", "Docker", "MySQL", "PostgreSQL", "Apache", "NGINX", "OpenSSH", "Ansible", "Visual Studio Code", "Atom", "Sublime Text", "Eclipse", "IntelliJ IDEA", "Wireshark", "GParted", "htop", "tmux", "Heroku", "Picard", "Screen", "Curl", "wget", "Vivaldi", "VSCodium", "sshfs", "MongoDBCompass", "htop", "nmap", "fail2ban", "ufw", "nginx", "Apache", "postfix", "dovecot", "Firefox", "MariaDB", "MediaHuman Audio Converter", "SQLite", "Clang64", "ClangArm64", "redis-server", "memcached", "Elasticsearch", "Logstash", "Kibana", "Prometheus", "Grafana", "Nagios", "Zabbix", "GitLab", "LM Studio", "Jenkins", "Django", "PHP", "Flask", "Ruby on Rails", "Node.js", "Sublime", "Express.js", "React", "Vue.js", "VSCode", "Angular", "TensorFlow", "PyTorch", "Keras", "scikit-learn", "Pandas", "NumPy", "Matplotlib", "Seaborn", "Jupyter Notebook", "Spyder", "Octave", "GNU Emacs", "Protege", "Vim", "Nano", "Bash", "Tor Browser", "Nu", "Zsh", "Fish", "LibreWolf", "Google Chrome", "Thorium", "Obsidian", "Powerline", "tmux", "Screen", "Git", "Subversion", "Mercurial", "CMake", "Make", "GCC", "Clang", "GDB", "Valgrind", "strace", "tcpdump", "Wireshark", "nmap", "openssl", "OpenVPN", "IPTables", "SELinux", "AppArmor", "auditd", "rsync", "scp", "sshfs", "rsyslog", "syslog-ng", "logrotate", "cron", "systemd", "init", "GRUB", "UEFI", "LVM", "RAID", "ext4", "XFS", "Btrfs", "ZFS", "i3", "GNOME", "KDE", "XFCE", "LXDE", "MATE", "Cinnamon", "Ubuntu", "Debian", "Miniconda3", "MarkText", "CentOS", "Fedora", "openSUSE", "Arch Linux", "Gentoo", "Slackware", "Raspbian", "Kali Linux", "Alpine Linux", "Docker", "Kubernetes", "OpenShift", "Vagrant", "Ansible", "Chef", "Puppet", "Terraform", "AWS CLI", "Azure CLI", "Google Cloud SDK", "kubectl", "helm", "docker-compose", "minikube", "VMware", "QEMU", "KVM", "Wireshark", "tcpdump", "nmap", "Metasploit", "Burp Suite", "John the Ripper", "Aircrack-ng", "Hydra", "Nessus", "Snort", "Suricata", "Bro", "OSSEC", "Fail2ban", "NeuralAmpModeler", "ClamAV", "SELinux", "AppArmor", "Security Onion", "Chromium", "pfSense", "OPNsense", "Snort", "Suricata", "Bro", "OSSEC", "Wazuh", "GRR Rapid Response", "OpenVAS", "Nessus", "Cuckoo Sandbox", "Security Onion", "Elastic Stack", "Graylog", "Splunk", "ArcSight", "LogRhythm", "Syslog-ng", "rsyslog", "Fluentd", "Beats", "Prometheus", "Grafana", "InfluxDB", "Telegraf", "Graylog", "Splunk", "ArcSight", "LogRhythm", "Logstash", "7-Zip", "Fluentd", "Filebeat", "Winlogbeat", "Packetbeat", "Metricbeat", "Faraday", "Reaper", "OBS", "Ardour", "Heartbeat", "Auditbeat", "Journalbeat", "Funcbeat", "MongoDB", "Cassandra", "Redis", "Elasticsearch", "Couchbase", "Hadoop", "Spark", "Hive", "Pig", "Sqoop", "HBase", "Kafka", "ZooKeeper", "Flume", "Oozie", "Mahout", "REAPER", "Solr", "Kibana", "RabbitMQ", "ActiveMQ", "Kafka", "ZeroMQ", "NATS", "MQTT", "RabbitMQ", "LM Studio", "ActiveMQ", "Kafka", "ZeroMQ", "NATS", "MQTT", "HAProxy", "Nginx", "Apache", "Caddy", "Traefik", "Varnish", "Squid", "Postfix", "Sendmail", "Exim", "Dovecot", "Courier", "Qmail", "Roundcube", "SquirrelMail", "PostfixAdmin", "iRedMail", "Zimbra", "Cyrus", "OpenSMTPD", "Cloudflare", "AWS", "Azure", "Google Cloud", "DigitalOcean", "Linode", "Vultr", "Heroku", "Netlify", "Firebase", "Cloud Foundry", "OpenShift", "IBM Cloud", "Rackspace", "Alibaba Cloud", "Tencent Cloud", "OVH", "Kubernetes", "Docker Swarm", "Amazon ECS", "Google Kubernetes Engine", "Azure Kubernetes Service", "OpenShift Container Platform", "Rancher", "Nomad", "Mesos", "DC/OS", "Kubeless", "OpenFaaS", "Fission", "Apache OpenWhisk", "IronFunctions", "Knative", "GitLab CI/CD", "Jenkins", "CircleCI", "Travis CI", "TeamCity", "Bamboo", "GoCD", "Drone", "Concourse", "GitHub Actions", "Azure DevOps", "Ansible Tower", "Chef Automate", "Puppet Enterprise", "Terraform Enterprise", "Spinnaker", "Grafana", "Prometheus", "ELK Stack", "Graylog", "Splunk", "Datadog", "New Relic", "AppDynamics", "Dynatrace", "Zabbix", "Nagios", "Icinga", "Pingdom", "UptimeRobot", "G Suite", "Zoho Workplace", "Slack", "Microsoft Teams", "Zoom", "WebEx", "GoToMeeting", "Skype", "Discord", "Telegram", "Signal", "Wire", "Keybase", "WhatsApp", "Twitter", "Instagram", "LinkedIn", "Reddit", "Snapchat", "YouTube", "Netflix", "Amazon Prime Video", "7-Zip", "Hulu", "Disney+", "Evernote", "OneNote", "Notion", "Google Keep", "Trello", "Asana", "Jira", "Anaconda Prompt", "Anaconda", "Basecamp", "Azure Data Studio"];

        /// <summary>
        /// Bare host names with no scheme or path, so a caller must add both to build a URL.
        /// </summary>
        internal static readonly string[] VstSites = [
            "pluginboutique.com",
            "kvraudio.com",
            "splice.com",
            "babyaud.io",
            "loopmasters.com",
            "native-instruments.com",
            "izotope.com",
            "klevgrand.com",
            "waves.com",
            "arturia.com",
            "fabfilter.com",
            "uaudio.com",
            "soundtoys.com",
            "bedroomproducersblog.com",
            "soundonsound.com",
            "dmgaudio.com",
            "eastwestsounds.com",
            "steinberg.net",
            "spectrasonics.net",
            "softube.com",
            "sugar-bytes.de",
            "xferrecords.com",
            "spitfireaudio.com",
            "vstbuzz.com",
            "sonnox.com",
            "eventideaudio.com",
            "plogue.com",
            "slatedigital.com",
            "audioease.com",
            "synapse-audio.com",
            "audioplugin.net",
            "valhalladsp.com",
            "xlnaudio.com",
            "audiosex.pro",
            "ikmultimedia.com"
        ];

        /// <summary>
        /// Lowercase vendor names, several of them multi-word such as "native instruments", so a
        /// lookup that splits names on spaces would not find those.
        /// </summary>
        internal static readonly string[] CommonVstVendors = [
            "xln audio",
            "fabfilter",
            "d16 group",
            "klevgrand fx",
            "valhallasuper",
            "dmg audio",
            "toneboosters",
            "izotope",
            "ik multimedia",
            "sketchcassette",
            "native instruments",
            "sublab",
            "valhalla dsp",
            "plogue",
            "spitfire audio",
            "zak sound",
            "eventide"
        ];

        /// <summary>
        /// Path.Combine only builds the string; no file or folder is created here. On Windows,
        /// ApplicationData is the roaming profile folder, and on Linux .NET maps it to the user's
        /// config folder, typically ~/.config.
        /// </summary>
        internal static readonly string CacheFPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".teleport");
        /// <summary>
        /// The name differs from CacheFPath, so saved results and the cache are kept as separate
        /// entries in the same folder.
        /// </summary>
        internal static readonly string CachedResultsFPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".teleportsave");
    }
}
